/*
 * Fronts the ad system as a Unity component: it creates one manager per ad type (interstitial,
 * banner, rewarded, offerwall), wires them to two mediator adapters, a platform helper and a
 * shared catalog, and forwards its load, show, skip and availability calls to the matching
 * manager. Callbacks come back through the Execute methods, which raise the matching C# events and
 * record which manager last displayed an ad, for the debug report in Update. Init may run many
 * times: the managers are created once, re-initialised when the debug flag changes, and the
 * adapters are re-initialised with the current user id and device token on every call. Start
 * restores the stored user id, subscribes to remote variable loading and runs the first Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cymetec;
using Cymetec.CymetecAnalytics;
using TelriLia.funnel;
using TelriLia.Scripts.Ads.Util;
using TelriLia.Settings;
using TelriLia.Util;
using UnityEngine;
using UnityEngine.Scripting;
using EventPayload = Cymetec.CymetecAnalytics.EventPayload;
using Input = UnityEngine.Input;

namespace TelriLia
{
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// Each manager lives on its own GameObject, created once by the first Init call.
        /// </summary>
        private InterstitialAdsManager _interstitialAdsManager;
        private BannerAdsManager _bannerAdsManager;
        private RewardedAdsManager _rewardedAdsManager;
        private OfferwallAdsManager _offerwallAdsManager;
        /// <summary>
        /// Set by the banner loaded callback and the interstitial, rewarded and offerwall shown
        /// callbacks; only the debug report in Update reads it.
        /// </summary>
        private AdTypeManager _lastDisplayedAdManager;
        /// <summary>
        /// This adapter serves the interstitial, banner and rewarded managers, while the next one
        /// serves only the offerwall manager.
        /// </summary>
        private MediatorAdapter _mopubAdapter;
        private MediatorAdapter _tapjoyAdapter;
        /// <summary>
        /// Created by the first Init; SetUserId calls it before re-initialising, so SetUserId needs
        /// Init to have run already.
        /// </summary>
        private PlatformHelper _helper;
        /// <summary>
        /// Rebuilt whenever the managers are re-initialised; the adapters take their init ids from
        /// it on every Init call.
        /// </summary>
        private TelriLiaSDKConfiguration _telriLiaSdkConfiguration;

        /// <summary>
        /// Remembers the debug flag the managers were last set up with, so Init re-runs that setup
        /// only when a different flag arrives.
        /// </summary>
        private bool _debugMode;
        /// <summary>
        /// Guards the one-time creation of adapters, helper, catalog and managers; Init sets it at
        /// its end.
        /// </summary>
        private bool _initialized;
        
        /// <summary>
        /// Events raised by the Execute callbacks below; the interstitial, offerwall and banner
        /// loaded events carry no message while the rewarded loaded event passes it on, and the
        /// will-show events pass the network and creative id.
        /// </summary>
        public event Action OnInterstitialLoaded;
        public event Action<string> OnInterstitialLoadFailed;
        public event Action<string, string> OnInterstitialWillShow;
        public event Action OnInterstitialShown;
        public event Action<string> OnInterstitialShowFailed;
        public event Action OnInterstitialFinished;

        public event Action<string> OnRewardedLoaded;
        public event Action<string> OnRewardedLoadFailed;
        public event Action OnRewardedShown;
        public event Action OnRewardedReward;
        public event Action OnRewardedFinished;
        public event Action<string> OnRewardedShowFailed;
        public event Action<string, string> OnRewardedWillShow;

        // Used to send an event to unity when the Removeads button is tapped
        public event Action OnRemoveAdsTapped;

        public event Action OnOfferWallShown;
        public event Action OnOfferWallFinished;
        public event Action<string> OnOfferWallShowFailed;
        public event Action OnOfferWallLoaded;
        public event Action<string> OnOfferWallLoadFailed;
        public event Action OnOfferWallInitSuccess;
        public event Action OnOfferWallInitFailure;
        public event Action<string, string> OnOfferwallWillShow;
        
        public event Action OnBannerAdLoaded;
        public event Action<string> OnBannerAdLoadFailed;
        public event Action<string, string> OnBannerWillShow;

        /// <summary>
        /// Stored by SetBannerLayout and reused by ShowBanner; it is null until SetBannerLayout
        /// runs, which the banner manager's funnel creation turns into Placement.NonePlacement.
        /// </summary>
        private Placement bannerPlacement;

        private AdManagerCatalog _adManagerCatalog;

        /// <summary>
        /// Name of the remote variable holding the ads dictionary that Start's handler persists.
        /// </summary>
        private const string AdsVariableDictionaryName = "ads_variable_dictionary";

        /// <summary>
        /// PlayerPrefs keys: the user id key is written by SetUserId and read in Start, while this
        /// class only reads the device token key.
        /// </summary>
        private const string AdsUserIdPrefsKey = "Cymetec.AdsUserId";
        private const string DeviceTokenPrefKey = "Cymetec.Analytics.DeviceToken";
        /// <summary>
        /// _deviceToken is set only by the two-argument SetUserId; while it is null or empty, Init
        /// falls back to the stored token.
        /// </summary>
        private string UserId;
        private string _deviceToken;

        /// <summary>
        /// These names double as keys of the eligibility event in TrackAdEligibleUser.
        /// </summary>
        public const string AdTypeInterstitial = "interstitial";
        public const string AdTypeBanner = "banner";
        public const string AdTypeRewarded = "rewarded";
        public const string AdTypeOfferwall = "offerwall";

        void Start()
        {
            
            // UserId from ads was never being set, search for the most recently used userId.
            UserId = PlayerPrefs.GetString(AdsUserIdPrefsKey);

            // Each time the platform reports its variables loaded, the ads dictionary is fetched
            // by name and handed to AdVariableManager to persist.
            CymetecPlatform.Instance.OnVariablesLoaded += () =>
            {
                var adsDictionary = CymetecPlatform.Instance.GetVariableValue<Dictionary<string, object>>(AdsVariableDictionaryName);
                AdVariableManager.Instance.PersistVariables(adsDictionary);
            };

            // Debug builds start with the debug configuration; a later call to the parameterless
            // Init passes false and so re-initialises the managers with the non-debug
            // configuration.
            Init(Debug.isDebugBuild);
        }

        public void OnApplicationPause(bool isPaused)
        {
            // Only a resume triggers the variable reset attempt; pausing does nothing here.
            if (!isPaused)
            {
                AdVariableManager.Instance.TryResetCurrentVariables();
            }
        }

        void Update()
        {
            // In debug mode, a touch with two or more fingers passes the last displayed ad's
            // attributes to AdCreativeReporting.ReportEmail, on every frame the condition holds,
            // once some ad has been recorded.
            if (Input.touchCount > 1 && _debugMode && _lastDisplayedAdManager != null)
            {
                AdCreativeReporting.ReportEmail(_lastDisplayedAdManager.LastAdInfo());
            }
        }

        public void Init()
        {
            // Always passes false, whatever the current debug mode.
            Init(false);
        }

        public void Init(bool isDebug)
        {
            // These option and factory objects are built on every call but only reach the managers
            // when the setup block below runs; otherwise they are discarded.
            var showOption = new VariableAdShowOption();
            var eventPayloadFactory = new EventPayloadFactory();
            var funnelFactory = new FunnelFactory(eventPayloadFactory);

            // First call only: build the adapters, helper and catalog, then create the four
            // managers and register each in the catalog so IsAnyAdShowing covers them all.
            if (!_initialized)
            {
                // Without Android there is no Java VM to reach the networks' plug-ins: the networks
                // are the stand-in that fills no ad.
                bool onAndroid = Application.platform == RuntimePlatform.Android;
                _mopubAdapter = onAndroid ? new AndroidMopubAdapter() : (MediatorAdapter) new NoFillAdapter(AdMediator.MOPUB);
                _tapjoyAdapter = onAndroid ? new AndroidTapjoyAdapter() : (MediatorAdapter) new NoFillAdapter(AdMediator.TAPJOY);
                _helper = new AndroidHelper();

                _adManagerCatalog = new AdManagerCatalog();

                // Passing the component type to the GameObject constructor adds the component, and
                // its Awake then marks the object DontDestroyOnLoad.
                _interstitialAdsManager = new GameObject("InterstitialAdsManager", typeof(InterstitialAdsManager))
                    .GetComponent<InterstitialAdsManager>();
                _adManagerCatalog.AddManager(_interstitialAdsManager);
                _bannerAdsManager = new GameObject("BannerAdsManager", typeof(BannerAdsManager)).GetComponent<BannerAdsManager>();
                _adManagerCatalog.AddManager(_bannerAdsManager);
                _rewardedAdsManager = new GameObject("RewardedAdsManager", typeof(RewardedAdsManager))
                    .GetComponent<RewardedAdsManager>();
                _adManagerCatalog.AddManager(_rewardedAdsManager);
                _offerwallAdsManager = new GameObject("OfferwallAdsManager", typeof(OfferwallAdsManager))
                    .GetComponent<OfferwallAdsManager>();
                _adManagerCatalog.AddManager(_offerwallAdsManager);
            }

            // Runs on the first call and when the debug flag changes. For example, after Start in
            // a debug build _debugMode is true, and SetUserId's Init(_debugMode) skips this block
            // and only re-initialises the adapters.
            if (_initialized == false || _debugMode != isDebug)
            {
                // Only an Android configuration and helper are created here, whatever the
                // platform.
                _telriLiaSdkConfiguration = TelriLiaSDKConfigurationProvider.CreateAndroidConfiguration(isDebug);

                _interstitialAdsManager.Init(this, _mopubAdapter, showOption, _helper, funnelFactory,
                    _telriLiaSdkConfiguration.MopubInterstitialAdUnitId, _adManagerCatalog);
                _bannerAdsManager.Init(this, _mopubAdapter, showOption, _helper, funnelFactory,
                    _telriLiaSdkConfiguration.MopubBannerAdUnitId, _adManagerCatalog);
                _rewardedAdsManager.Init(this, _mopubAdapter, showOption, _helper, funnelFactory,
                    _telriLiaSdkConfiguration.MopubRewardedAdUnitId, _adManagerCatalog);
                // The offerwall manager gets the offerwall adapter and the offerwall API key in
                // its ad unit id slot.
                _offerwallAdsManager.Init(this, _tapjoyAdapter, showOption, _helper, funnelFactory,
                    _telriLiaSdkConfiguration.TapjoyOfferwallApiKey, _adManagerCatalog);
                // Recorded after the managers are set up, so the next call with the same flag
                // skips this block.
                _debugMode = isDebug;
            }

            // Both of these operations are performed again in SetUserId
            string deviceToken = string.IsNullOrEmpty(_deviceToken) ? PlayerPrefs.GetString(DeviceTokenPrefKey) : _deviceToken;
            // Both adapters are initialised on every call, so a changed user id or token reaches
            // them; UserId is empty when nothing has been stored yet.
            _mopubAdapter.Init(_telriLiaSdkConfiguration.MopubInitAdUnitId, UserId, deviceToken);
            _tapjoyAdapter.Init(_telriLiaSdkConfiguration.TapjoyOfferwallApiKey, UserId, deviceToken);

            _initialized = true;
        }

        public string GetAdsSDKVersion()
        {
            // Comes from a static member of the configuration type, so it does not depend on Init
            // having run.
            return TelriLiaSDKConfiguration.Version;
        }

        /// <summary>
        /// Clears the listeners.
        /// </summary>
        public void ClearListeners()
        {
            // Removes every subscriber of every event declared in this class; managers and
            // adapters are untouched, so later callbacks still run but notify no one.
            OnInterstitialLoaded = null;
            OnInterstitialLoadFailed = null;
            OnInterstitialWillShow = null;
            OnInterstitialShown = null;
            OnInterstitialShowFailed = null;
            OnInterstitialFinished = null;

            OnRewardedLoaded = null;
            OnRewardedLoadFailed = null;
            OnRewardedShown = null;
            OnRewardedFinished = null;
            OnRewardedShowFailed = null;
            OnRewardedReward = null;
            OnRewardedWillShow = null;

            OnRemoveAdsTapped = null;

            OnOfferWallLoaded = null;
            OnOfferWallLoadFailed = null;
            OnOfferWallShown = null;
            OnOfferWallShowFailed = null;
            OnOfferWallFinished = null;
            OnOfferWallInitSuccess = null;
            OnOfferWallInitFailure = null;
            OnOfferwallWillShow = null;

            OnBannerAdLoaded = null;
            OnBannerAdLoadFailed = null;
            OnBannerWillShow = null;
        }

        /// <summary>
        /// Reads the stored device token and hands it to the two-argument overload, which stores
        /// the id, updates the helper and re-initialises the adapters.
        /// </summary>
        public void SetUserId(string userId)
        {
            UserId = userId;
            // If there is no device token, pass an empty string to the helper class. That method gets called every time UA or ADS are initialized however.
            SetUserId(userId, PlayerPrefs.GetString(DeviceTokenPrefKey));
            
            Init(_debugMode);
        }

        /// <summary>
        /// The id is saved so the next Start restores it, and a non-empty token given here takes
        /// precedence over the stored one in later Init calls.
        /// </summary>
        public void SetUserId(string userId, string deviceToken)
        {
            PlayerPrefs.SetString(AdsUserIdPrefsKey, userId);
            UserId = userId;
            _deviceToken = deviceToken;
            // A null token reaches the helper as an empty string.
            _helper.SetUserId(userId, string.IsNullOrEmpty(deviceToken) ? string.Empty : deviceToken);

            // Re-Init adapters so that the network SDKs get the new user id
            Init(_debugMode);
        }
        
        public void TrackAdEligibleUser(
            bool bannerEligible,
            string bannerIneligibleReason,
            bool interstitalEligible,
            string interstitialIneligibleReason,
            bool rewardedEligible,
            string rewardedIneligibleReason,
            bool offerwallEligible,
            string offerwallIneligibleReason)
        {
            // One custom event carries a flag and a reason per ad type, with null or empty reasons
            // sent as none; for example bannerEligible true with a null reason gives banner true
            // and banner_ineligible_reason none. Each flag is then also set as its own profile
            // property.
            CymetecPlatform.Instance.TrackCustomEvent("sys.ad_eligible_user",
                new Dictionary<string, object>
                {
                    {AdTypeBanner, bannerEligible},
                    {"banner_ineligible_reason", string.IsNullOrEmpty(bannerIneligibleReason) ? "none" : bannerIneligibleReason},
                    {AdTypeInterstitial, interstitalEligible},
                    {"interstitial_ineligible_reason", string.IsNullOrEmpty(interstitialIneligibleReason) ? "none" : interstitialIneligibleReason},
                    {AdTypeRewarded, rewardedEligible},
                    {"rewarded_ineligible_reason", string.IsNullOrEmpty(rewardedIneligibleReason) ? "none" : rewardedIneligibleReason},
                    {AdTypeOfferwall, offerwallEligible},
                    {"offerwall_ineligible_reason", string.IsNullOrEmpty(offerwallIneligibleReason) ? "none" : offerwallIneligibleReason},
                }, false);

            CymetecPlatform.Instance.SetProfileCustomProperty("sys.ad_banner_eligible",
                bannerEligible, false);

            CymetecPlatform.Instance.SetProfileCustomProperty("sys.ad_interstitial_eligible",
                interstitalEligible, false);

            CymetecPlatform.Instance.SetProfileCustomProperty("sys.ad_rewarded_eligible",
                rewardedEligible, false);

            CymetecPlatform.Instance.SetProfileCustomProperty("sys.ad_offerwall_eligible",
                offerwallEligible, false);
        }

        /// <summary>
        /// Sets the banner layout.
        /// </summary>
        /// <param name="x">The position on the horizontal axis of the top-left corner of the banner in pixels relative to the app origin.</param>
        /// <param name="y">The position on the vertical axis of the top-left corner of the banner in pixels relative to the app origin.</param>
        public void SetBannerLayout(Placement placement, int x, int y)
        {
            // Width and height come from the helper's current banner size, so the caller only
            // picks the position.
            SetBannerLayout(placement, x, y, _bannerAdsManager.GetBannerWidthPxl(), _bannerAdsManager.GetBannerHeightPxl());
        }

        /// <summary>
        /// Sets the banner layout.
        /// </summary>
        /// <param name="x">The position on the horizontal axis of the top-left corner of the banner in pixels relative to the app origin.</param>
        /// <param name="y">The position on the vertical axis of the top-left corner of the banner in pixels relative to the app origin.</param>
        /// <param name="width">The width of the banner in pixels.</param>
        /// <param name="height">The height of the banner in pixels.</param>
        public void SetBannerLayout(Placement placement, int x, int y, int width, int height)
        {
            // Stored for ShowBanner; a null placement is kept as Placement.NonePlacement.
            bannerPlacement = placement ?? Placement.NonePlacement;
            _bannerAdsManager.SetBannerLayout(bannerPlacement, x, y, width, height);
        }

        /// <summary>
        /// Shows the banner.
        /// </summary>
        public void ShowBanner()
        {
            // Showing the banner means a fresh load: the banner manager closes any loading or
            // showing funnel and starts a new pair, and the show funnel becomes showing only when
            // HandleBannerReady runs.
            _bannerAdsManager.Load(bannerPlacement);
        }
        
        public void SkipShowBannerOpportunity(Placement placement, string reason)
        {
            // Marks both the load and the show opportunity as skipped with the same reason.
            _bannerAdsManager.SkipShowBannerOpportunity(placement, reason);
        }

        /// <summary>
        /// Hides the banner.
        /// </summary>
        public void HideBanner()
        {
            _bannerAdsManager.HideBanner();
        }

        /// <summary>
        /// True while the banner manager's show funnel reports showing; a funnel that is only
        /// refreshing does not count.
        /// </summary>
        public bool IsBannerShowing => _bannerAdsManager.IsShowingAd();

        // These cannot be made private right now because MopubAdapter uses reflection to find these methods
        // 1. Be sure to update MopubAdapter if you change any of the signatures
        // 2. If these methods get called like so SendMessage("OnBannerAdLoaded"), one of these may throw
        // an Invoke error. If that happens the MopubAdapter will need to adjusted as well.
        
        [Preserve]
        public void ExecuteOnBannerAdLoaded(string msg)
        {
            // A banner counts as displayed once loaded, because HandleBannerReady raises this
            // callback and then marks its show funnel showing.
            _lastDisplayedAdManager = _bannerAdsManager;
            // Every Execute method checks for subscribers first, because invoking an event with
            // none would throw a NullReferenceException.
            if (OnBannerAdLoaded != null)
            {
                OnBannerAdLoaded();
            }
        }

        [Preserve]
        public void ExecuteOnBannerAdLoadFailed(string msg)
        {
            if (OnBannerAdLoadFailed != null)
            {
                OnBannerAdLoadFailed(msg);
            }
        }

        [Preserve]
        public void ExecuteOnBannerWillShow(string network, string creativeId)
        {
            if (OnBannerWillShow != null)
            {
                OnBannerWillShow(network, creativeId);
            }
        }

        /// <summary>
        /// Has an empty body and no matching event, so a banner dismissal reported by
        /// HandleBannerDismissed reaches no listener.
        /// </summary>
        [Preserve]
        public void ExecuteOnBannerFinished(string msg)
        {
        }

        /// <summary>
        /// Gets the banner width pxl.
        /// </summary>
        /// <returns>The banner width pxl.</returns>
        public int GetBannerWidthPxl()
        {
            return _bannerAdsManager.GetBannerWidthPxl();
        }

        /// <summary>
        /// Gets the banner height pxl.
        /// </summary>
        /// <returns>The banner height pxl.</returns>
        public int GetBannerHeightPxl()
        {
            return _bannerAdsManager.GetBannerHeightPxl();
        }

        public void LoadInterstitial(Placement placement)
        {
            // From here the public methods hand each call to the matching manager, which keeps the
            // funnel bookkeeping.
            _interstitialAdsManager.Load(placement);
        }

        /// <summary>
        /// Explicitly skip the interstitial load opportunity for the Analytics Funnel, if no request is made externally
        /// </summary>
        /// <param name="placement"></param>
        /// <param name="reason"></param>
        public void SkipInterstitialLoadOpportunity(Placement placement, string reason)
        {
            _interstitialAdsManager.SkipInterstitialLoadOpportunity(placement, reason);
        }

        public void SkipInterstitialShowOpportunity(Placement placement, string reason)
        {
            _interstitialAdsManager.SkipInterstitialShowOpportunity(placement, reason);
        }

        /// <summary>
        /// Shows the interstitial.
        /// </summary>
        public void ShowInterstitial(Placement placement)
        {
            _interstitialAdsManager.Show(placement);
        }

        /// <summary>
        /// Set the keywords to be used in loading the ad
        /// </summary>
        /// <param name="keywords">Key-value pairs that describe the ad</param>
        public void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
            _interstitialAdsManager.SetInterstitialKeywords(keywords);
        }

        /// <summary>
        /// checks if interstitial is ready to be shown
        /// </summary>
        /// <returns></returns>
        public bool IsInterstitialAvailable()
        {
            return _interstitialAdsManager.IsInterstitialAvailable();
        }

        public bool IsInterstitialShowing => _interstitialAdsManager.IsShowingAd();

        [Preserve]
        public void ExecuteOnInterstitialLoaded(string msg)
        {
            if (OnInterstitialLoaded != null)
            {
                OnInterstitialLoaded();
            }
        }

        [Preserve]
        public void ExecuteOnInterstitialLoadFailed(string msg)
        {
            if (OnInterstitialLoadFailed != null)
            {
                OnInterstitialLoadFailed(msg);
            }
        }

        [Preserve]
        public void ExecuteOnInterstitialFinished(string msg)
        {
            if (OnInterstitialFinished != null)
            {
                OnInterstitialFinished();
            }
        }

        [Preserve]
        public void ExecuteOnInterstitialShowFailed(string msg)
        {
            if (OnInterstitialShowFailed != null)
            {
                OnInterstitialShowFailed(msg);
            }
        }

        [Preserve]
        public void ExecuteOnInterstitialWillShow(string network, string creativeId)
        {
            if (OnInterstitialWillShow != null)
            {
                OnInterstitialWillShow(network, creativeId);
            }
        }

        [Preserve]
        public void ExecuteOnInterstitialDidAppear(string msg)
        {
            // Interstitials count as displayed on the did-appear callback, not on will-show.
            _lastDisplayedAdManager = _interstitialAdsManager;
            if (OnInterstitialShown != null)
            {
                OnInterstitialShown();
            }
        }

        /// <summary>
        /// Loads the rewarded.
        /// </summary>
        /// <param name="placement"></param>
        public void LoadRewarded(Placement placement, string adUnitId)
        {
            // The ad unit id is set on the shared rewarded manager and stays there for later loads
            // and shows.
            _rewardedAdsManager.AdUnitId = adUnitId;
            LoadRewarded(placement);
        }

        /// <summary>
        /// Loads the rewarded.
        /// </summary>
        /// <param name="placement"></param>
        public void LoadRewarded(Placement placement)
        {
            _rewardedAdsManager.Load(placement);
        }

        public void ShowRewardedOpportunityReached(Placement placement, string adUnitId)
        {
            // Uses the default override, so a reached but unfinished show opportunity is expired
            // and replaced unless an ad is in its showing process.
            _rewardedAdsManager.ShowOpportunityReached(placement);
        }

        public void ShowRewarded(Placement placement, string adUnitId)
        {
            _rewardedAdsManager.AdUnitId = adUnitId;
            // Set before Show so the show request uses this ad unit id.
            _rewardedAdsManager.Show(placement);
        }

        public void SkipShowRewardedOpportunity(Placement placement, string reason)
        {
            _rewardedAdsManager.SkipShowRewardedOpportunity(placement, reason);
        }

        public void TrackShowRewardedFailed(Placement placement, string adUnitId, string reason)
        {
            _rewardedAdsManager.TrackShowRewardedFailed(reason);
        }

        public void SkipLoadRewardedOpportunity(Placement placement, string reason)
        {
            _rewardedAdsManager.SkipLoadRewardedOpportunity(placement, reason);
        }

        public void ShowRewardedOpportunityExpired(Placement placement, string adUnitId)
        {
            // Recorded as a show skip with an empty reason and the expire flag.
            _rewardedAdsManager.ExpireShowOpportunity(placement);
        }

        /// <summary>
        /// Determines if a rewarded video ad is available.
        /// </summary>
        /// <returns><c>true</c>, if a rewarded video ad is available, <c>false</c> otherwise.</returns>
        /// <param name="zoneId">Zone identifier.</param>
        public bool IsRewardedAvailable(string zoneId)
        {
            return _rewardedAdsManager.IsRewardedAvailable();
        }

        public bool IsRewardedShowing => _rewardedAdsManager.IsShowingAd();

        [Preserve]
        public void ExecuteOnRewardedLoaded(string msg)
        {
            if (OnRewardedLoaded != null)
            {
                OnRewardedLoaded(msg);
            }
        }

        [Preserve]
        public void ExecuteOnRewardedLoadFailed(string msg)
        {
            if (OnRewardedLoadFailed != null)
            {
                OnRewardedLoadFailed(msg);
            }
        }

        [Preserve]
        public void ExecuteOnRewardedShown(string msg)
        {
            // Rewarded ads count as displayed on the shown callback.
            _lastDisplayedAdManager = _rewardedAdsManager;
            if (OnRewardedShown != null)
            {
                OnRewardedShown();
            }
        }

        [Preserve]
        public void ExecuteOnRewardedFinished(string msg)
        {
            if (OnRewardedFinished != null)
            {
                OnRewardedFinished();
            }
        }

        /// <summary>
        /// Unlike the other callbacks this one takes no message argument, which matters for the
        /// reflection lookup described above.
        /// </summary>
        [Preserve]
        public void ExecuteOnRewardedReward()
        {
            if (OnRewardedReward != null)
            {
                OnRewardedReward();
            }
        }

        [Preserve]
        public void ExecuteOnRewardedShowFailed(string msg)
        {
            if (OnRewardedShowFailed != null)
            {
                OnRewardedShowFailed(msg);
            }
        }

        [Preserve]
        public void ExecuteOnRewardedWillShow(string network, string creativeId)
        {
            if (OnRewardedWillShow != null)
            {
                OnRewardedWillShow(network, creativeId);
            }
        }

        public void LoadOfferWall(Placement placement)
        {
            _offerwallAdsManager.Load(placement);
        }
        
        public void SkipLoadOfferWallOppurtunity(Placement placement, string reason)
        {
            _offerwallAdsManager.SkipLoadOfferWallOppurtunity(placement, reason);
        }

        public void ShowOfferWallOpportunityExpired(Placement placement)
        {
            _offerwallAdsManager.ExpireShowOpportunity(placement);
        }

        public void ShowOfferWallOpportunityReached(Placement placement)
        {
            _offerwallAdsManager.ShowOpportunityReached(placement);
        }

        public void ShowOfferWall()
        {
            // With no placement the offerwall is shown for Placement.NonePlacement.
            ShowOfferWall(Placement.NonePlacement);
        }

        /// Required for reflection
        public void ShowOfferWall(string placement)
        {
            // Wraps the name in a Placement whose second argument is null.
            ShowOfferWall(new Placement(placement, null));
        }

        public void ShowOfferWall(Placement placement)
        {
            _offerwallAdsManager.Show(placement);
        }


        public void SkipShowOfferWallOpportunity(Placement placement, string reason)
        {
            _offerwallAdsManager.SkipShowOfferWallOpportunity(placement, reason);
        }
        
        public void TrackShowOfferWallFailed(Placement placement, string reason)
        {
            _offerwallAdsManager.TrackShowOfferWallFailed(placement, reason);
        }

        /// <summary>
        /// Determines if a offerwall ad is available.
        /// </summary>
        /// <returns><c>true</c>, if a offerwall ad is available, <c>false</c> otherwise.</returns>
        public bool IsOfferWallAvailable()
        {
            return _offerwallAdsManager.IsOfferWallAvailable();
        }

        public bool IsOfferWallShowing => _offerwallAdsManager.IsShowingAd();

        [Preserve]
        public void ExecuteOnOfferWallInitSuccess(string msg)
        {
            if (OnOfferWallInitSuccess != null)
            {
                OnOfferWallInitSuccess();
            }
        }

        [Preserve]
        public void ExecuteOnOfferWallInitFailure(string msg)
        {
            if (OnOfferWallInitFailure != null)
            {
                OnOfferWallInitFailure();
            }
        }
        
        [Preserve]
        public void ExecuteOnOfferWallLoaded(string msg)
        {
            if (OnOfferWallLoaded != null)
            {
                OnOfferWallLoaded();
            }
        }

        [Preserve]
        public void ExecuteOnOfferWallLoadFailed(string msg)
        {
            if (OnOfferWallLoadFailed != null)
            {
                OnOfferWallLoadFailed(msg);
            }
        }

        [Preserve]
        public void ExecuteOnOfferWallShown(string msg)
        {
            // Offerwalls count as displayed on the shown callback.
            _lastDisplayedAdManager = _offerwallAdsManager;
            if (OnOfferWallShown != null)
            {
                OnOfferWallShown();
            }
        }

        [Preserve]
        public void ExecuteOnOfferWallShowFailed(string msg)
        {
            if (OnOfferWallShowFailed != null)
            {
                OnOfferWallShowFailed(msg);
            }
        }

        [Preserve]
        public void ExecuteOnOfferWallFinished(string msg)
        {
            if (OnOfferWallFinished != null)
            {
                OnOfferWallFinished();
            }
        }

        [Preserve]
        public void ExecuteOnOfferwallWillShow(string network, string creativeId)
        {
            if (OnOfferwallWillShow != null)
            {
                OnOfferwallWillShow(network, creativeId);
            }
        }

        /// customer app can attach with an event to know if the removeAds is tapped
        [Preserve]
        public void HandleRemoveAdsTapped(string msg)
        {
            if (OnRemoveAdsTapped != null)
            {
                OnRemoveAdsTapped();
            }
        }

        /// <summary>
        /// Asks the catalog, so the banner counts as well as the full-screen formats.
        /// </summary>
        public bool IsAnyAdShowing => _adManagerCatalog.DisplayingAd();
        /// <summary>
        /// Same question without the banner manager.
        /// </summary>
        public bool IsFullScreenAdShowing => _interstitialAdsManager.IsShowingAd() || _rewardedAdsManager.IsShowingAd() || _offerwallAdsManager.IsShowingAd();

        /// <summary>
        /// Singleton
        /// </summary>
        /// <returns>AdsManager</returns>
        private static AdsManager instance;

        /// <summary>
        /// Searches the scene on every call and returns an existing AdsManager if one is found;
        /// only when none exists is a new one created, and it is kept across scene loads only while
        /// the application is playing.
        /// </summary>
        public static AdsManager Instance()
        {
            instance = FindObjectOfType(typeof(AdsManager)) as AdsManager;
            if (instance == null)
            {
                instance = new GameObject("AdsManager", typeof(AdsManager)).GetComponent<AdsManager>();

                if (Application.isPlaying)
                {
                    DontDestroyOnLoad(instance.gameObject);
                }
            }

            return instance;
        }
    }
}
