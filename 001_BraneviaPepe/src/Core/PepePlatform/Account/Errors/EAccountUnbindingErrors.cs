/*
 * Unbinding failures 0 to 2; an unset value reads as DisconnectedAccount.
 */
namespace Branevia.Pepe.Core.PepePlatform.Account.Errors
{
	public enum EAccountUnbindingErrors
	{
		DisconnectedAccount = 0,
		SaveInternalError = 1,
        UnbindingError = 2,
    }
}
