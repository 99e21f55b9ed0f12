/*
 * Plain nested data holder; its fields raise no change notifications.
 */
namespace Branevia.Pepe.Common.MVVM.BindingModel.Test
{
    public class LevelData
    {
        public int Level;
        public XpData XpData;
        public XpData XpDataAfterLevelUp;
    }
}
