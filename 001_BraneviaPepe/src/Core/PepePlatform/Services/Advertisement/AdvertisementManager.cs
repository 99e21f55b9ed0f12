/*
 * Tracks the client-side state of rewarded video and offer wall ads on top of the platform ads
 * manager. Initialize picks the ad unit id, sets both state controllers, subscribes to the
 * manager's callbacks and starts the manager. Load and Show calls then move each controller, and
 * the callbacks move it on to Loaded, Shown, Rewarded or a failure state. Opportunity calls
 * bracket moments where an ad could be offered: they report when one was reached and, if no ad was
 * shown before it ended, that it expired. Reset unsubscribes and replaces both controllers but
 * keeps an unrecoverable video error.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Advertisement {
    using Common.Scripts;
    using UnityEngine;
    using Util;
    using Cymetec;

    public static class AdvertisementManager {
        /// <summary>
        /// Failure reasons compared against the string passed to the load-failed callbacks; these
        /// map to Unavailable instead of LoadFailed.
        /// </summary>
        public const string ErrorTypeIneligible = "type_ineligible";
        public const string ErrorTypeCapped = "type_capped";

        public const string ErrorPlacementCapped = "placement_capped";
        public const string ErrorPlacementIneligible = "placement_ineligible";

        /// <summary>
        /// Rewarded video always uses the city builder placement, and the offer wall always uses
        /// the store placement.
        /// </summary>
        private static readonly TelriLia.Placement _placementCityBuilder = new TelriLia.Placement("city_builder");
        private static readonly TelriLia.Placement _placementStore = new TelriLia.Placement("store");

        /// <summary>
        /// Reset assigns new instances, so code holding an old controller no longer sees state
        /// changes made afterwards.
        /// </summary>
        public static StateController<EAdvertisementState> RewardedVideo = new StateController<EAdvertisementState>();
        public static StateController<EAdvertisementState> Offerwall = new StateController<EAdvertisementState>();

        /// <summary>
        /// Set when an ad is shown and cleared when an opportunity begins; End*Opportunity reports
        /// expiry only while the matching flag is false.
        /// </summary>
        private static bool _offerWallDisplayForCurrentOpportunity;
        private static bool _videAdsDisplayForCurrentOpportunity;
        private static string _adUnitId;
        /// <summary>
        /// True between Begin*Opportunity and End*Opportunity, so an End call without a matching
        /// Begin reports nothing.
        /// </summary>
        private static bool _startedVideoOpportunity, _startedOfferwallOpportunity;
        /// <summary>
        /// Set by Initialize; every Load and Show call, and ResetRewardedVideoState, does nothing
        /// while this is false.
        /// </summary>
        public static bool Initialized { get; private set; }

        public static void Initialize() {
            bool productionMode = CymetecPlatformConfig.LoadFromResources().ProductionMode;
            // Production mode selects the ad unit id passed to every rewarded load, show and
            // opportunity call.
            _adUnitId = productionMode ? "YOUR_PRODUCTION_AD_UNIT_ID" : "YOUR_TEST_AD_UNIT_ID";

            // An unrecoverable video error survives initialization; any other state becomes
            // Available.
            if (RewardedVideo.State != EAdvertisementState.UnrecoverableError) {
                RewardedVideo.ChangeState(EAdvertisementState.Available);
            }
            Offerwall.ChangeState(EAdvertisementState.NotInitialized);

            // Subscribing before Init lets callbacks raised during Init reach these handlers.
            // Calling Initialize again without Reset adds every handler a second time.
            SetupCallbacks();
            CymetecPlatform.Instance.AdsManager.Init();

            Initialized = true;
        }

        public static void Reset() {
            // Read before the controllers are replaced, because the fresh controllers would
            // otherwise lose the unrecoverable error.
            var isUnrecoverable = RewardedVideo.State == EAdvertisementState.UnrecoverableError;

            // Must remove exactly the handlers SetupCallbacks added, or the manager keeps calling
            // into this class.
            RemoveCallbacks();

            RewardedVideo = new StateController<EAdvertisementState>();
            Offerwall = new StateController<EAdvertisementState>();

            if (isUnrecoverable) {
                RewardedVideo.ChangeState(EAdvertisementState.UnrecoverableError);
            }
        }

        private static void SetupCallbacks() {
            //Offer wall
            CymetecPlatform.Instance.AdsManager.OnOfferWallLoaded += OnOfferWallLoaded;
            CymetecPlatform.Instance.AdsManager.OnOfferWallLoadFailed += OnOfferWallLoadFailed;
            CymetecPlatform.Instance.AdsManager.OnOfferWallShown += OnOfferWallShown;
            CymetecPlatform.Instance.AdsManager.OnOfferWallInitFailure += OnOfferWallInitFailure;
            CymetecPlatform.Instance.AdsManager.OnOfferWallInitSuccess += OnOfferWallInitSuccess;
            CymetecPlatform.Instance.AdsManager.OnOfferWallFinished += OnOfferWallFinished;

            //Rewared video
            CymetecPlatform.Instance.AdsManager.OnRewardedLoaded += OnRewardedLoaded;
            CymetecPlatform.Instance.AdsManager.OnRewardedLoadFailed += OnRewardedLoadFailed;
            CymetecPlatform.Instance.AdsManager.OnRewardedShown += OnRewardedShown;
            CymetecPlatform.Instance.AdsManager.OnRewardedShowFailed += OnRewardedShowFailed;
            CymetecPlatform.Instance.AdsManager.OnRewardedFinished += OnRewardedFinished;
        }

        private static void RemoveCallbacks() {
            //Offer wall
            CymetecPlatform.Instance.AdsManager.OnOfferWallLoaded -= OnOfferWallLoaded;
            CymetecPlatform.Instance.AdsManager.OnOfferWallLoadFailed -= OnOfferWallLoadFailed;
            CymetecPlatform.Instance.AdsManager.OnOfferWallShown -= OnOfferWallShown;
            CymetecPlatform.Instance.AdsManager.OnOfferWallInitFailure -= OnOfferWallInitFailure;
            CymetecPlatform.Instance.AdsManager.OnOfferWallInitSuccess -= OnOfferWallInitSuccess;
            CymetecPlatform.Instance.AdsManager.OnOfferWallFinished -= OnOfferWallFinished;

            //Rewared video
            CymetecPlatform.Instance.AdsManager.OnRewardedLoaded -= OnRewardedLoaded;
            CymetecPlatform.Instance.AdsManager.OnRewardedLoadFailed -= OnRewardedLoadFailed;
            CymetecPlatform.Instance.AdsManager.OnRewardedShown -= OnRewardedShown;
            CymetecPlatform.Instance.AdsManager.OnRewardedShowFailed -= OnRewardedShowFailed;
            CymetecPlatform.Instance.AdsManager.OnRewardedFinished -= OnRewardedFinished;
        }

        #region Offerwall
        public static void LoadOfferwall() {
            if (!Initialized)
                return;

            // A load that is in progress, or an offer wall that is already loaded, is not
            // requested again.
            if (Offerwall.State == EAdvertisementState.Loading || Offerwall.State == EAdvertisementState.Loaded)
                return;

            Offerwall.ChangeState(EAdvertisementState.Loading);

            CymetecPlatform.Instance.AdsManager.LoadOfferWall(_placementStore);
        }

        public static void ShowOfferwall() {
            if (!Initialized)
                return;
            // Showing needs a Loaded offer wall; in any other state the call returns silently.
            if (Offerwall.State != EAdvertisementState.Loaded)
                return;

            CymetecPlatform.Instance.AdsManager.ShowOfferWall();
        }

        private static void OnOfferWallInitSuccess() {
            Offerwall.ChangeState(EAdvertisementState.Available);
        }

        private static void OnOfferWallInitFailure() {
            Offerwall.ChangeState(EAdvertisementState.InitializationFailed);
        }

        private static void OnOfferWallLoaded() {
            Offerwall.ChangeState(EAdvertisementState.Loaded);
        }

        private static void OnOfferWallLoadFailed(string reason) {
            // Capped reasons end as Unavailable and anything else as LoadFailed. For example,
            // "placement_capped" gives Unavailable, but "type_ineligible" gives LoadFailed,
            // because only capped reasons are listed here, unlike in the video handler.
            Offerwall.ChangeState(EAdvertisementState.LoadFailed);

            switch (reason) {
                case ErrorTypeCapped:
                case ErrorPlacementCapped:
                    Offerwall.ChangeState(EAdvertisementState.Unavailable);
                    break;

                default:
                    Offerwall.ChangeState(EAdvertisementState.LoadFailed);
                    break;
            }
        }

        private static void OnOfferWallShown() {
            // Marks the current opportunity as used, so EndOfferWallOpportunity does not report it
            // as expired.
            _offerWallDisplayForCurrentOpportunity = true;
        }

        private static void OnOfferWallFinished() {
            Offerwall.ChangeState(EAdvertisementState.Rewarded);
        }
        #endregion

        #region Rewarded Video

        public static void ResetRewardedVideoState() {
            if (!Initialized)
                return;
            // Puts the video back to Available from whatever state it is in, including
            // UnrecoverableError.
            RewardedVideo.ChangeState(EAdvertisementState.Available);
        }

        public static void LoadRewardedVideo() {
            if (!Initialized)
                return;

            // Unlike LoadOfferwall, the current state is not checked, so a call while Loading or
            // Loaded requests another load.
            RewardedVideo.ChangeState(EAdvertisementState.Loading);

            CymetecPlatform.Instance.AdsManager.LoadRewarded(_placementCityBuilder, _adUnitId);
        }

        public static void ShowRewardedVideo() {
            if (!Initialized)
                return;

            // Only a Loaded video is shown; other states are logged and ignored.
            if (RewardedVideo.State != EAdvertisementState.Loaded) {
                Debug.Log("[" + nameof(AdvertisementManager) + "] Trying to show a not loaded rewarded video.");
                return;
            }

            CymetecPlatform.Instance.AdsManager.ShowRewarded(_placementCityBuilder, _adUnitId);
        }

        private static void OnRewardedLoaded(string adUnitId) {
            RewardedVideo.ChangeState(EAdvertisementState.Loaded);
        }

        private static void OnRewardedLoadFailed(string reason) {
            // Both ineligible and capped reasons, for type or placement, make the video
            // Unavailable, which also blocks BeginVideoAdsOpportunity. Other reasons give
            // LoadFailed.
            switch (reason) {
                case ErrorTypeIneligible:
                case ErrorTypeCapped:
                case ErrorPlacementIneligible:
                case ErrorPlacementCapped:
                    RewardedVideo.ChangeState(EAdvertisementState.Unavailable);
                    break;

                default:
                    RewardedVideo.ChangeState(EAdvertisementState.LoadFailed);
                    break;
            }
        }

        private static void OnRewardedShowFailed(string reason) {
            RewardedVideo.ChangeState(EAdvertisementState.ShowFailed);
        }

        private static void OnRewardedShown() {
            // Setting the display flag marks the open opportunity as used, so
            // EndVideoAdsOpportunity reports no expiry.
            _videAdsDisplayForCurrentOpportunity = true;
            RewardedVideo.ChangeState(EAdvertisementState.Shown);
        }

        private static void OnRewardedFinished() {
            RewardedVideo.ChangeState(EAdvertisementState.Rewarded);
        }

        #endregion

        public static void BeginVideoAdsOpportunity() {

            // No opportunity is reported while video ads are Unavailable or InitializationFailed,
            // and the flags are left as they were.
            if (RewardedVideo.State == EAdvertisementState.Unavailable || RewardedVideo.State == EAdvertisementState.InitializationFailed)
                return;

            _startedVideoOpportunity = true;
            _videAdsDisplayForCurrentOpportunity = false;
            CymetecPlatform.Instance.AdsManager.ShowRewardedOpportunityReached(_placementCityBuilder, _adUnitId);
        }

        public static void EndVideoAdsOpportunity() {
            // If Begin is followed by a shown video and then End, nothing is reported; Begin then
            // End with no show reports expiry. Either way the started flag is cleared, so a second
            // End reports nothing.
            if (_startedVideoOpportunity && !_videAdsDisplayForCurrentOpportunity) {
                CymetecPlatform.Instance.AdsManager.ShowRewardedOpportunityExpired(_placementCityBuilder, _adUnitId);
            }
            _startedVideoOpportunity = false;
        }

        public static void BeginOfferWallOpportunity() {
            // Uses the same gating as the video opportunity, checked against the offer wall state.
            if (Offerwall.State == EAdvertisementState.Unavailable || Offerwall.State == EAdvertisementState.InitializationFailed)
                return;

            _startedOfferwallOpportunity = true;
            _offerWallDisplayForCurrentOpportunity = false;
            CymetecPlatform.Instance.AdsManager.ShowOfferWallOpportunityReached(_placementStore);
        }

        public static void EndOfferWallOpportunity() {
            // Reports expiry only for an opportunity that was begun and in which OnOfferWallShown
            // did not fire.
            if (_startedOfferwallOpportunity && !_offerWallDisplayForCurrentOpportunity) {
                CymetecPlatform.Instance.AdsManager.ShowOfferWallOpportunityExpired(_placementStore);
            }
            _startedOfferwallOpportunity = false;
        }
    }
}
