/*
 * Converts purchase result codes from the transport enum to the client enum and turns a client
 * code into a message key. From is an extension method, while GetErrorMessageKey is a plain static
 * method called through the class name. Chained, they take a server result to a key:
 * ERROR_GIVING_PURCHASED_ITEMS becomes ErrorGivingPurchasedItems, then "store_error_giving_items".
 */
using System;
using Pepe.Client.Services.Transport.Store;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public static class EPurchaseProductResultCodeUtils
	{
		/// <summary>
		/// Maps each of the sixteen transport codes to the client value of the same meaning. No
		/// case returns EPurchaseProductResultCode.Unknown, so this conversion never yields it.
		/// </summary>
		public static EPurchaseProductResultCode From(this TEPurchaseProductResultCode code)
		{
			switch (code)
			{
				case TEPurchaseProductResultCode.SUCCESS:
					return EPurchaseProductResultCode.Success;
				case TEPurchaseProductResultCode.ERROR_CREATING_STORE_PURCHASE_CONVERSION_LOG:
					return EPurchaseProductResultCode.ErrorCreatingStorePurchaseConversionLog;
				case TEPurchaseProductResultCode.ERROR_CREATING_STORE_PURCHASE_TRANSACTION_LOG:
					return EPurchaseProductResultCode.ErrorCreatingStorePurchaseTransactionLog;
				case TEPurchaseProductResultCode.ERROR_EXECUTING_CONVERSION_ERROR_CONSUMING:
					return EPurchaseProductResultCode.ErrorExecutingConversionErrorConsuming;
				case TEPurchaseProductResultCode.ERROR_EXECUTING_CONVERSION_ERROR_REWARDING:
					return EPurchaseProductResultCode.ErrorExecutingConversionErrorRewarding;
				case TEPurchaseProductResultCode.ERROR_EXECUTING_CONVERSION_NOT_ENOUGH_ITEMS:
					return EPurchaseProductResultCode.ErrorExecutingConversionNotEnoughItems;
				case TEPurchaseProductResultCode.ERROR_GIVING_PURCHASED_ITEMS:
					return EPurchaseProductResultCode.ErrorGivingPurchasedItems;
				case TEPurchaseProductResultCode.ERROR_INVALID_EXTERNAL_PRICE_REFERENCE:
					return EPurchaseProductResultCode.ErrorInvalidExternalPriceReference;
				case TEPurchaseProductResultCode.ERROR_INVALID_EXTERNAL_PURCHASE_RECEIPT:
					return EPurchaseProductResultCode.ErrorInvalidExternalPurchaseReceipt;
				case TEPurchaseProductResultCode.ERROR_INVALID_EXTERNAL_PURCHASE_RECEIPT_PRODUCT:
					return EPurchaseProductResultCode.ErrorInvalidExternalPurchaseReceiptProduct;
				case TEPurchaseProductResultCode.ERROR_INVALID_STORE_PURCHASE_LOG_STATE:
					return EPurchaseProductResultCode.ErrorInvalidStorePurchaseLogState;
				case TEPurchaseProductResultCode.ERROR_INVALID_STORE_PURCHASE_LOG_TYPE:
					return EPurchaseProductResultCode.ErrorInvalidStorePurchaseLogType;
				case TEPurchaseProductResultCode.ERROR_RETRIEVING_EXTERNAL_PRICE_REFERENCES:
					return EPurchaseProductResultCode.ErrorRetrievingExternalPriceReferences;
				case TEPurchaseProductResultCode.ERROR_RETRIEVING_PRODUCT:
					return EPurchaseProductResultCode.ErrorRetrievingProduct;
				case TEPurchaseProductResultCode.ERROR_RETRIEVING_STORE_PURCHASE_LOG:
					return EPurchaseProductResultCode.ErrorRetrievingStorePurchaseLog;
				case TEPurchaseProductResultCode.ERROR_UPDATING_STORE_PURCHASE_LOG:
					return EPurchaseProductResultCode.ErrorUpdatingStorePurchaseLog;
				// A transport value without a case throws a plain Exception instead of mapping to
				// Unknown, so any conversion of a response carrying it fails.
				default:
					throw new Exception(string.Format("Couldn't cast TEPurchaseProductResultCode to EPurchaseProductResultCode. Code: {0}", code));
			}
		}

		/// <summary>
		/// Success gives an empty string, which string.IsNullOrEmpty can detect as "nothing to
		/// show". Every error code, including Unknown, gives a non-empty key beginning with
		/// "store_".
		/// </summary>
		public static string GetErrorMessageKey(EPurchaseProductResultCode code)
		{
			switch (code)
			{
				case EPurchaseProductResultCode.Success:
					return string.Empty;
				case EPurchaseProductResultCode.ErrorCreatingStorePurchaseConversionLog:
					return "store_error_creating_purchase_log";
				case EPurchaseProductResultCode.ErrorCreatingStorePurchaseTransactionLog:
					return "store_error_creating_transaction_log";
				case EPurchaseProductResultCode.ErrorExecutingConversionErrorConsuming:
					return "store_error_consuming";
				case EPurchaseProductResultCode.ErrorExecutingConversionErrorRewarding:
					return "store_error_rewarding";
				case EPurchaseProductResultCode.ErrorExecutingConversionNotEnoughItems:
					return "store_error_not_enough_items";
				case EPurchaseProductResultCode.ErrorGivingPurchasedItems:
					return "store_error_giving_items";
				case EPurchaseProductResultCode.ErrorInvalidExternalPriceReference:
					return "store_error_invalid_price";
				case EPurchaseProductResultCode.ErrorInvalidExternalPurchaseReceipt:
					return "store_error_invalid_receipt";
				case EPurchaseProductResultCode.ErrorInvalidExternalPurchaseReceiptProduct:
					return "store_error_invalid_receipt_product";
				case EPurchaseProductResultCode.ErrorInvalidStorePurchaseLogState:
					return "store_error_invalid_log_state";
				case EPurchaseProductResultCode.ErrorInvalidStorePurchaseLogType:
					return "store_error_invalid_log_type";
				case EPurchaseProductResultCode.ErrorRetrievingExternalPriceReferences:
					return "store_error_retrieving_prices";
				case EPurchaseProductResultCode.ErrorRetrievingProduct:
					return "store_error_retrieving_product";
				case EPurchaseProductResultCode.ErrorRetrievingStorePurchaseLog:
					return "store_error_retrieving_log";
				case EPurchaseProductResultCode.ErrorUpdatingStorePurchaseLog:
					return "store_error_updating_log";
				// Unknown has its own key even though From never yields it, so a code holding
				// Unknown by another route still maps to a message.
				case EPurchaseProductResultCode.Unknown:
					return "store_unknown_error";
				// A value with no case above, such as an integer cast to the enum, throws
				// ArgumentOutOfRangeException carrying the parameter name "code" and the value.
				default:
					throw new ArgumentOutOfRangeException("code", code, null);
			}
		}
	}
}
