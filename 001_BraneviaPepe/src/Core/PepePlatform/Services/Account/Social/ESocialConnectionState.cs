/*
 * Connection progress of a social profile, from None through initializing and authenticating to
 * Error.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.Social
{
    public enum ESocialConnectionState
    {
        None,
        Initializing,
        Authenticating,
        Initialized,
        Authenticated,
        Error
    }
}
