/*
 * Loading and connection states, from InitializingFacades at 0 to Connecting at 5.
 */
namespace Branevia.Pepe.Business.Loading
{
    public enum States
    {
        InitializingFacades,
        LoadingAccount,
        Connected,
        FailedToConnectToServer,
        TryingToReconnectIn,
        Connecting,
    }
}
