/*
 * Value-type record of one store purchase attempt: store, success, SKU, receipt, price, deferral
 * and cancellation flags.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public struct MobilePurchase
	{
		public EExternalStoreType StoreType;
		public bool Success;
		public string Sku;
		public string Receipt;
		public string Transaction;
		public string CurrencyCode;
		public decimal LocalizedPrice;
		public bool PurchaseDeferred;
		public bool UserCanceled;
	}
}
