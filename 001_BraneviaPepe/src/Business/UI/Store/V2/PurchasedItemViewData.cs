/*
 * Declares an empty data class with no members.
 */
namespace Branevia.Pepe.Business.UI.Store.V2
{
    public class PurchasedItemViewData
    {
    }
}
