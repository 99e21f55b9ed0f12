/*
 * Client-side result of finishing a transaction purchase, built from the server response.
 */
using Pepe.Client.Services.Transport.Store.Transaction;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public class FinishPurchaseTransactionProductResult
	{
		public FinishPurchaseTransactionProductResult()
		{
		}

		/// <summary>
		/// Success is true only when Code is EPurchaseProductResultCode.Success, and an unmapped
		/// code makes From throw. The parameterless constructor leaves Success false and Log null.
		/// </summary>
		public FinishPurchaseTransactionProductResult(TFinishPurchaseTransactionProductResponse response)
		{
			Code = EPurchaseProductResultCodeUtils.From(response.Result.Code);
			Success = Code == EPurchaseProductResultCode.Success;
			Log = new TransactionProductLog(response.Result.StorePurchaseTransactionLog);
		}

		public bool Success { get; set; }
		public EPurchaseProductResultCode Code { get; set; }
		public TransactionProductLog Log { get; set; }
	}
}
