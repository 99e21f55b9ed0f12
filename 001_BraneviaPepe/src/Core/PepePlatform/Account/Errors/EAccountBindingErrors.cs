/*
 * Account binding failures 0 to 4; an unset value reads as DisconnectedAccount.
 */
namespace Branevia.Pepe.Core.PepePlatform.Account.Errors
{
	public enum EAccountBindingErrors
	{
		DisconnectedAccount = 0,
		SaveInternalError = 1,
		FacebookConnectionError = 2,
		BindingError = 3,
		UnbindingError = 4
	}
}
