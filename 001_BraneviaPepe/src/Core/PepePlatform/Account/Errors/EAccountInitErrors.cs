/*
 * Account init failures 0 to 5; an unset value reads as ServerError, which is zero.
 */
namespace Branevia.Pepe.Core.PepePlatform.Account.Errors
{
	public enum EAccountInitErrors
	{
		ServerError = 0,
		OfflineServer = 1,
		InvalidInternalLogin = 2,
		InvalidSocialLogin = 3,
		SaveInternalError = 4,
		UnexpectedError = 5
	}
}
