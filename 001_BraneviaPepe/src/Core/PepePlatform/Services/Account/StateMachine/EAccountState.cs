/*
 * Account state machine states. Uninitialized is 0 and the default, and Banned is the last, with
 * the value 8.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine
{
    public enum EAccountState
    {
        Uninitialized,
        CheckSocial,
        Connected,
        LoadCredentials,
        Login,
        LoginFailed,
        SocialLogin,
        SocialLoginFailed,
        Banned
    }
}
