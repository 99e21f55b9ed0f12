/*
 * Service error codes 1 to 7; None, at zero, is what an unset value reads as.
 */
namespace Branevia.Pepe.Core.PepePlatform.Account.Errors
{
	public enum EFBServiceErrors
	{
		None = 0,
		BusyProvider = 1,
		CouldNotInitializeFB = 2,
		AutoConnectFailed = 3,
		InvalidLoginEntry = 4,
		LoginFailed = 5,
		LoginCancelled = 6,
		DisconnectedFromFB = 7
	}
}
