/*
 * Fallback values for the settings keyed in LeanplumVariables: a two-second response-time target,
 * size popups off, request queue on.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Leanplum
{
    public static class LeanplumDefaults
    {
        public const double OptimumServerResponseTimeSeconds = 2.0;
        public const bool DefaultEnableDownloadSizePopup = false;
        public const bool DefaultEnablePopupOnWiFi = false;
        public const bool DefaultEnablePopupOnAndroid = false;
        public const bool DefaultEnablePopupRecurrence = false;
        public const bool DefaultEnableRequestQueue = true;
    }
}
