using System;

namespace TelriLia.Scripts.Ads.Util
{
    /// <summary>The ad unit ids and keys of one platform and mode, read from the bundled settings file.</summary>
    [Serializable]
    public class TelriLiaSDKConfiguration
    {
        public const string Version = Cymetec.TelriLiaSDKInfo.Version;

        public string MopubInitAdUnitId;
        public string MopubInterstitialAdUnitId;
        public string MopubBannerAdUnitId;
        public string MopubRewardedAdUnitId;
        public string TapjoyOfferwallPlacement;
        public string TapjoyOfferwallApiKey;
    }
}
