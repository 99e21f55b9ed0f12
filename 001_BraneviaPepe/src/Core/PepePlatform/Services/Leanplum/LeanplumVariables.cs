/*
 * Key strings for Leanplum variables, each matching a same-suffix constant in LeanplumDefaults;
 * the four download size popup keys share the ENABLE_DISCLOSE_SIZE prefix.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Leanplum
{
    public static class LeanplumVariables
    {
        public const string OptimumServerResponseTimeSeconds = "optimumServerResponseTimeSeconds";
        public const string LeanplumEnableDownloadSizePopup = "ENABLE_DISCLOSE_SIZE";
        public const string LeanplumEnablePopupOnWiFi = "ENABLE_DISCLOSE_SIZE_WIFI";
        public const string LeanplumEnablePopupOnAndroid = "ENABLE_DISCLOSE_SIZE_ANDROID";
        public const string LeanplumEnablePopupRecurrence = "ENABLE_DISCLOSE_SIZE_RECURRENCE";
        public const string LeanplumEnableRequestQueue = "ENABLE_REQUEST_QUEUE";
    }
}
