/*
 * Store product kinds: transaction, conversion and offerwall, at 0 to 2.
 */
namespace Branevia.Pepe.Business.UI.Store.V2
{
    public enum StoreProductType
    {
        TransactionProduct,
        ConversionProduct,
        OfferwallProduct
    }
}
