/*
 * Test model whose AllocateOne increments AllocatedPotions.Value and then schedules an observer
 * notification.
 */
using Branevia.Pepe.Common.MVVM.Attributes;

namespace Branevia.Pepe.Common.MVVM.BindingModel.Test
{
    [BindingModel("Xp Potion Test")]
    public class XpPotionModelBinding : BaseModelBinding
    {
        public Amount AllocatedPotions;

        public void AllocateOne()
        {
            AllocatedPotions.Value++;
            NotifyChanges();
        }
    }
}
