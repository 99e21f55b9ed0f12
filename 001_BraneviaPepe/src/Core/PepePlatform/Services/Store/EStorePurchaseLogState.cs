/*
 * Store purchase log states; Confirmed is zero and so the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public enum EStorePurchaseLogState
	{
		Confirmed,
		Delivered,
		Failed,
		Requested
	}
}
