/*
 * Handler signature of the standard sender and arguments form, for store view events.
 */
namespace Branevia.Pepe.Business.UI.Store.V2
{
    public delegate void StoreViewEventHandler(object sender, StoreViewEventArgs e);
}
