/*
 * Defines a message with one settable boolean, VerifyIfHasEnoughGems.
 */
namespace Branevia.Pepe.Business.UI.Bank
{
    public class BetaFixEnlableGemButtonMessage
    {
        public bool VerifyIfHasEnoughGems { get; set; }
    }
}
