using System.Collections.Generic;
using UnityEngine;

namespace TelriLia
{
    /// <summary>
    /// iOS MoPub adapter. It only maps networks, so every ad call still throws
    /// NotSupportedException from the base.
    /// </summary>
    public class IOSMopubAdapter : MediatorAdapter 
    {
        /// <summary>
        /// Keys are MoPub custom event class names as reported on iOS. Add throws on a duplicate
        /// key, so each name may appear only once.
        /// </summary>
        private Dictionary<string, AdNetwork> _mopubNetworks;

        public IOSMopubAdapter()
        {
            _mopubNetworks = new Dictionary<string, AdNetwork>();
            _mopubNetworks.Add("AdColonyInterstitialCustomEvent", AdNetwork.ADCOLONY);
            _mopubNetworks.Add("AdColonyRewardedVideoCustomEvent", AdNetwork.ADCOLONY);
            _mopubNetworks.Add("MPGoogleAdMobBannerCustomEvent", AdNetwork.ADMOB);
            _mopubNetworks.Add("MPGoogleAdMobInterstitialCustomEvent", AdNetwork.ADMOB);
            _mopubNetworks.Add("MPGoogleAdMobRewardedVideoCustomEvent", AdNetwork.ADMOB);
            _mopubNetworks.Add("AppLovinBannerCustomEvent", AdNetwork.APPLOVIN);
            _mopubNetworks.Add("AppLovinInterstitialCustomEvent", AdNetwork.APPLOVIN);
            _mopubNetworks.Add("AppLovinRewardedVideoCustomEvent", AdNetwork.APPLOVIN);
            _mopubNetworks.Add("ChartboostInterstitialCustomEvent", AdNetwork.CHARTBOOST);
            _mopubNetworks.Add("ChartboostRewardedVideoCustomEvent", AdNetwork.CHARTBOOST);
            _mopubNetworks.Add("FacebookBannerCustomEvent", AdNetwork.FACEBOOK);
            _mopubNetworks.Add("FacebookInterstitialCustomEvent", AdNetwork.FACEBOOK);
            _mopubNetworks.Add("FacebookRewardedVideoCustomEvent", AdNetwork.FACEBOOK);
            _mopubNetworks.Add("MPMillennialBannerCustomEvent", AdNetwork.AOL);
            _mopubNetworks.Add("MPMillennialInterstitialCustomEvent", AdNetwork.AOL);
            _mopubNetworks.Add("MPMillennialRewardedVideoCustomEvent", AdNetwork.AOL);
            _mopubNetworks.Add("TapjoyInterstitialCustomEvent", AdNetwork.TAPJOY);
            _mopubNetworks.Add("TapjoyRewardedVideoCustomEvent", AdNetwork.TAPJOY);
            _mopubNetworks.Add("UnityAdsInterstitialCustomEvent", AdNetwork.UNITYADS);
            _mopubNetworks.Add("UnityAdsRewardedVideoCustomEvent", AdNetwork.UNITYADS);
            _mopubNetworks.Add("VungleInterstitialCustomEvent", AdNetwork.VUNGLE);
            _mopubNetworks.Add("VungleRewardedVideoCustomEvent", AdNetwork.VUNGLE);
            _mopubNetworks.Add("AppOnboardInterstitialCustomEvent", AdNetwork.APPONBOARD);
            _mopubNetworks.Add("AppOnboardRewardedVideoCustomEvent", AdNetwork.APPONBOARD);
            _mopubNetworks.Add("IronSourceInterstitialCustomEvent", AdNetwork.IRONSOURCE);
            _mopubNetworks.Add("IronSourceRewardedVideoCustomEvent", AdNetwork.IRONSOURCE);
            _mopubNetworks.Add("InMobiInterstitialCustomEvent", AdNetwork.INMOBI);
            _mopubNetworks.Add("InMobiBannerCustomEvent", AdNetwork.INMOBI);
            _mopubNetworks.Add("InMobiRewardedCustomEvent", AdNetwork.INMOBI);
        }

        /// <summary>
        /// Unknown names fall back to MOPUB, which covers an ad served by MoPub itself or by an
        /// unlisted network. For example, "VungleInterstitialCustomEvent" gives VUNGLE and "Foo"
        /// gives MOPUB. A null name throws ArgumentNullException from the dictionary.
        /// </summary>
        public override AdNetwork DecodeNetworkFromClass(string className)
        {
            return _mopubNetworks.ContainsKey(className)? 
                _mopubNetworks[className] : AdNetwork.MOPUB;
        }

        public override AdMediator GetAdMediator()
        {
            return AdMediator.MOPUB;
        }
    }

    /// <summary>
    /// Android MoPub adapter that forwards calls to static methods on Java classes. ShowBanner,
    /// SetInterstitialKeywords, the offer wall calls and the rewarded opportunity calls are not
    /// overridden and still throw NotSupportedException.
    /// </summary>
    public class AndroidMopubAdapter : MediatorAdapter
    {
        private const int ANDROID_BANNER_WIDTH_DP = 320;
        private const int ANDROID_BANNER_HEIGHT_DP = 50;

        /// <summary>
        /// Android reports different class names than iOS, so this is a separate table. The same
        /// duplicate-key rule applies.
        /// </summary>
        private Dictionary<string, AdNetwork> _mopubNetworks;

        // java classes
        AndroidJavaClass adsJavaClass;
        AndroidJavaClass interstitialJavaClass;
        AndroidJavaClass bannerJavaClass;
        AndroidJavaClass rewardedJavaClass;
        AndroidJavaClass mopubJavaClass;


        public AndroidMopubAdapter()
        {
            _mopubNetworks = new Dictionary<string, AdNetwork>();
            _mopubNetworks.Add("AdColonyInterstitial", AdNetwork.ADCOLONY);
            _mopubNetworks.Add("AdColonyRewardedVideo", AdNetwork.ADCOLONY);
            _mopubNetworks.Add("GooglePlayServicesInterstitial", AdNetwork.ADMOB);
            _mopubNetworks.Add("GooglePlayServicesBanner", AdNetwork.ADMOB);
            _mopubNetworks.Add("GooglePlayServicesRewardedVideo", AdNetwork.ADMOB);
            _mopubNetworks.Add("AppLovinInterstitial", AdNetwork.APPLOVIN);
            _mopubNetworks.Add("AppLovinBanner", AdNetwork.APPLOVIN);
            _mopubNetworks.Add("AppLovinRewardedVideo", AdNetwork.APPLOVIN);
            _mopubNetworks.Add("ChartboostInterstitial", AdNetwork.CHARTBOOST);
            _mopubNetworks.Add("ChartboostRewardedVideo", AdNetwork.CHARTBOOST);
            _mopubNetworks.Add("FacebookInterstitial", AdNetwork.FACEBOOK);
            _mopubNetworks.Add("FacebookBanner", AdNetwork.FACEBOOK);
            _mopubNetworks.Add("FacebookRewardedVideo", AdNetwork.FACEBOOK);
            _mopubNetworks.Add("MillennialInterstitial", AdNetwork.AOL);
            _mopubNetworks.Add("MillennialBanner", AdNetwork.AOL);
            _mopubNetworks.Add("MillennialRewardedVideo", AdNetwork.AOL);
            _mopubNetworks.Add("TapjoyInterstitial", AdNetwork.TAPJOY);
            _mopubNetworks.Add("TapjoyRewardedVideo", AdNetwork.TAPJOY);
            _mopubNetworks.Add("UnityInterstitial", AdNetwork.UNITYADS);
            _mopubNetworks.Add("UnityRewardedVideo", AdNetwork.UNITYADS);
            _mopubNetworks.Add("VungleInterstitial", AdNetwork.VUNGLE);
            _mopubNetworks.Add("VungleRewardedVideo", AdNetwork.VUNGLE);
            _mopubNetworks.Add("IronSourceInterstitial", AdNetwork.IRONSOURCE);
            _mopubNetworks.Add("IronSourceRewardedVideo", AdNetwork.IRONSOURCE);
            _mopubNetworks.Add("InMobiInterstitialCustomEvent", AdNetwork.INMOBI);
            _mopubNetworks.Add("InMobiBannerCustomEvent", AdNetwork.INMOBI);
            _mopubNetworks.Add("InMobiRewardedCustomEvent", AdNetwork.INMOBI);
        }

        /// <summary>
        /// The Java class handles are created only here, so any other ad call made before Init
        /// throws NullReferenceException.
        /// </summary>
        public override void Init(string adUnitId, string userId, string deviceToken)
        {
            // Runs first so that _userId is set for later rewarded loads.
            base.Init(adUnitId, userId, deviceToken);
            
            mopubJavaClass = new AndroidJavaClass("com.cymetec.ads.networks.mopub.MopubMediator");
            interstitialJavaClass = new AndroidJavaClass("com.cymetec.ads.networks.mopub.interstitial.InterstitialMopubMediator");
            bannerJavaClass = new AndroidJavaClass("com.cymetec.ads.networks.mopub.banner.BannerMopubMediator");
            rewardedJavaClass = new AndroidJavaClass("com.cymetec.ads.networks.mopub.rewardedvideo.RewardedVideoMopubMediator");
            // MoPub is initialised with the adUnitId given to Init, while each load call passes
            // its own ad unit id.
            mopubJavaClass.CallStatic("init", adUnitId);
        }
        
        public override void LoadInterstitial(string adUnitId)
        {
            interstitialJavaClass.CallStatic("loadInterstitial", adUnitId);
        }

        public override void ShowInterstitial()
        {
            interstitialJavaClass.CallStatic("showInterstitial");
        }

        public override bool IsInterstitialAvailable()
        {
            return interstitialJavaClass.CallStatic<bool>("isInterstitialAvailable");
        }

        public override void SetBannerLayout(int x, int y, int width, int height)
        {
            bannerJavaClass.CallStatic("setBannerLayout", x, y, width, height);
        }

        public override void LoadBanner(string adUnitId)
        {
            bannerJavaClass.CallStatic("loadBanner", adUnitId);
        }

        public override bool IsBannerAvailable()
        {
            return bannerJavaClass.CallStatic<bool>("isBannerAvailable");
        }

        public override void HideBanner()
        {
            bannerJavaClass.CallStatic("hideBanner");
        }

        public override bool IsRewardedAvailable()
        {
            // Java method names are passed as strings and must match the Java side exactly,
            // including case. A mismatch only shows up at run time.
            return rewardedJavaClass.CallStatic<bool>("IsRewardedAvailable");
        }

        public override void LoadRewarded(string adUnitId)
        {
            // Sends the user id stored by Init along with the ad unit.
            rewardedJavaClass.CallStatic("loadRewarded", adUnitId, _userId);
        }

        public override void ShowRewarded()
        {
            rewardedJavaClass.CallStatic("showRewarded");
        }

        public override AdNetwork DecodeNetworkFromClass(string className)
        {
            // Same fallback as on iOS: unknown names give MOPUB, and a null name throws.
            return _mopubNetworks.ContainsKey(className)? 
                _mopubNetworks[className] : AdNetwork.MOPUB;
        }

        public override AdMediator GetAdMediator()
        {
            return AdMediator.MOPUB;
        }
    }
}
