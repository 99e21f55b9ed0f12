using UnityEngine;

namespace TelriLia.Util
{
    /// <summary>
    /// Platform units for the ad SDK: the game lays banners out in screen pixels, the platform
    /// takes density-independent points (160 per inch).
    /// </summary>
    public abstract class PlatformHelper
    {
        private const float PointsPerInch = 160f;

        public string UserId { get; private set; }

        public string DeviceToken { get; private set; }

        protected abstract int BannerWidthPoints { get; }

        protected abstract int BannerHeightPoints { get; }

        /// <summary>Screen pixels to platform points.</summary>
        public int AdaptToPlatform(int pixels)
        {
            return Mathf.RoundToInt(pixels * PointsPerInch / Dpi());
        }

        public int GetBannerWidthPxl()
        {
            return Mathf.RoundToInt(BannerWidthPoints * Dpi() / PointsPerInch);
        }

        public int GetBannerHeightPxl()
        {
            return Mathf.RoundToInt(BannerHeightPoints * Dpi() / PointsPerInch);
        }

        /// <summary>The ids that the ad networks are initialized with.</summary>
        public void SetUserId(string userId, string deviceToken)
        {
            UserId = userId;
            DeviceToken = deviceToken;
        }

        private static float Dpi()
        {
            return Screen.dpi > 0 ? Screen.dpi : PointsPerInch;
        }
    }
}
