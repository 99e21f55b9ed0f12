namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	/// <summary>
	/// Wraps together all information needed for determining an external purchase result
	/// </summary>
	public struct ConfirmPurchaseInfo
	{
		public string ExternalPurchaseReceipt;
		public int LocalCurrencyAmount;
		public string LocalCurrencyName;
		public string StoreId;
		public int StoreVersion;
		public string ProductSku;
		public int UsdAmount;
	}
}
