/*
 * Value-type message carrying a CanInteract flag, false by default.
 */
namespace Branevia.Pepe.Business.UI.UIMessages
{



    public struct OnXpInteractionChanged
    {

        public bool CanInteract { get; set; }
    }
}
