/*
 * Purchase results: Success is zero and the default, fifteen error codes take one to fifteen, and
 * Unknown, being last, is sixteen, so adding codes before it shifts its number.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public enum EPurchaseProductResultCode
	{
		Success,
		ErrorCreatingStorePurchaseConversionLog,
		ErrorCreatingStorePurchaseTransactionLog,
		ErrorExecutingConversionErrorConsuming,
		ErrorExecutingConversionErrorRewarding,
		ErrorExecutingConversionNotEnoughItems,
		ErrorGivingPurchasedItems,
		ErrorInvalidExternalPriceReference,
		ErrorInvalidExternalPurchaseReceipt,
		ErrorInvalidExternalPurchaseReceiptProduct,
		ErrorInvalidStorePurchaseLogState,
		ErrorInvalidStorePurchaseLogType,
		ErrorRetrievingExternalPriceReferences,
		ErrorRetrievingProduct,
		ErrorRetrievingStorePurchaseLog,
		ErrorUpdatingStorePurchaseLog,
		// Never comes from server
		Unknown
	}
}
