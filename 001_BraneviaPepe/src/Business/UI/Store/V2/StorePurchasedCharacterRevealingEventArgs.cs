
/*
 * Handler signature of the standard .NET form, taking a sender and
 * StorePurchasedCharacterRevealingEventArgs.
 */
namespace Branevia.Pepe.Business.UI.Store.V2
{
    public delegate void StorePurchasedCharacterRevealingEventHandler(object sender, StorePurchasedCharacterRevealingEventArgs e);
}
