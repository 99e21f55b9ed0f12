/*
 * Gacha spin message whose Spinned flag starts true unless overwritten.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{

    public class GachaSpinMessage
    {

        public bool Spinned = true;
    }
}
