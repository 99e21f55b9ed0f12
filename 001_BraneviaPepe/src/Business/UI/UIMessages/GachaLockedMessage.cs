/*
 * Message carrying a gacha lock flag; Locked defaults to false.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{

    public class GachaLockedMessage
    {

        public bool Locked;
    }
}
