/*
 * Integer constants for iOS networking failures, named after CFNetwork's CFURL errors: timeouts,
 * unreachable hosts, lost connections, cancelled authentication and failed secure connections.
 * Being const, their values are compiled into the code that uses them.
 */
namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public static class IosConnectionErrorCodes
    {
        public const int CfurlErrorTimedOut = -1001;
        public const int CfurlErrorCannotFindHost = -1003;
        public const int CfurlErrorCannotConnectToHost = -1004;
        public const int CfurlErrorNetworkConnectionLost = -1005;
        public const int CfurlErrorNotConnectedToInternet = -1009;
        public const int CfurlErrorUserCancelledAuthentication = -1012;
        public const int CfurlErrorSecureConnectionFailed = -1200;
    }
}
