/*
 * Banner manager: each Load closes the current load or show funnel, starts a fresh pair for the
 * placement and asks the adapter for a banner only when the catalog reports no ad showing and the
 * show option allows the placement. The adapter's callbacks then move the funnels along through
 * the Handle methods, from attempt to ready, failure, tap or dismissal. Layout values pass through
 * the platform helper before they reach the adapter.
 */
using TelriLia.Settings;

namespace TelriLia
{
    public class BannerAdsManager : AdTypeManager
    {
        protected override AdType ClassAdType()
        {
            return AdType.BANNER;
        }

        public void SetBannerLayout(Placement placement, int x, int y, int width, int height)
        {
            // Each value passes through the helper's platform conversion before the adapter sees
            // it.
            x = Helper.AdaptToPlatform(x);
            y = Helper.AdaptToPlatform(y);
            width = Helper.AdaptToPlatform(width);
            height = Helper.AdaptToPlatform(height);

            Adapter.SetBannerLayout(x, y, width, height);
        }

        public void Load(Placement placement)
        {
            // Close what is in flight first: a load still loading fails as AD_CANCELED, otherwise
            // a showing banner is dismissed; only one of the two happens per call.
            if (LoadFunnel != null && LoadFunnel.IsLoading())
            {
                LoadFunnel.SetIsFailed(AdFailureReason.AD_CANCELED);
            }
            else if (ShowFunnel != null && ShowFunnel.IsShowing())
            {
                ShowFunnel.SetIsDismissed();
            }

            ResetFunnels(placement);

            LoadFunnel.SetIsOppReached(false);
            ShowFunnel.SetIsOppReached(false);

            // If the catalog reports an ad showing while this banner's new show funnel is not,
            // both funnels are skipped with AlreadyShowingErrorMsg, the failure path raises the
            // load-failed event, and no banner is requested.
            if (!ShowFunnel.IsShowing() && AdManagerCatalog.DisplayingAd())
            {
                LoadFunnel.SetIsOppSkipped(AlreadyShowingErrorMsg);
                ShowFunnel.SetIsOppSkipped(AlreadyShowingErrorMsg, false);
                HandleBannerFailed(AlreadyShowingErrorMsg);
                return;
            }

            // Loading and requested are recorded before the placement check, so a denied placement
            // still passes through loading before it is skipped and failed.
            LoadFunnel.SetIsLoading(AdUnitId);
            ShowFunnel.SetIsRequested(AdUnitId);
            Availability availability = AdShowOption.IsBannerPlacementAvailable(LoadFunnel.Placement);
            if (availability.Available)
            {
                // Attach the adapter to show the banner on app canvas.
                Adapter.LoadBanner(AdUnitId);
            }
            else
            {
                LoadFunnel.SetIsOppSkipped(availability.Reason);
                ShowFunnel.SetIsOppSkipped(availability.Reason, false);
                HandleBannerFailed(availability.Reason);
            }
        }

        public int GetBannerWidthPxl()
        {
            return Helper.GetBannerWidthPxl();
        }

        public int GetBannerHeightPxl()
        {
            return Helper.GetBannerHeightPxl();
        }

        public void SkipShowBannerOpportunity(Placement placement, string reason)
        {
            SkipLoadOpportunity(placement, reason);
            SkipShowOpportunity(placement, reason);
        }

        public void HideBanner()
        {
            // The adapter is asked to hide the banner also while the show funnel only has
            // FromRefresh set; the funnel is dismissed only when it reports showing.
            if (IsShowingOrRefreshing())
            {
                Adapter.HideBanner();
            }

            if (IsShowingAd())
            {
                ShowFunnel.SetIsDismissed();
            }
        }

        public bool IsShowingOrRefreshing()
        {
            return ShowFunnel != null && (ShowFunnel.IsShowing() || ShowFunnel.FromRefresh);
        }

        public bool IsBannerAvailable()
        {
            return Adapter.IsBannerAvailable();
        }

        protected override Availability IsPlacementAvailable(Placement placement)
        {
            return AdShowOption.IsBannerPlacementAvailable(placement);
        }

        public void HandleBannerWillAttemptLoad(string networkClassName)
        {
            // While a banner is showing, a new attempt closes its show funnel and opens a new pair
            // for the same placement, already marked reached, loading and requested, so the
            // attempt below lands on the new load funnel. Funnels must already exist, so Load has
            // to have run.
            if (ShowFunnel.IsShowing())
            {
                ShowFunnel.SetIsDismissed();
                ResetFunnels(ShowFunnel.Placement);

                LoadFunnel.SetIsOppReached(true);
                LoadFunnel.SetIsLoading(AdUnitId);
                ShowFunnel.SetIsOppReached(true);
                ShowFunnel.SetIsRequested(AdUnitId);
            }

            AdNetwork network = Adapter.DecodeNetworkFromClass(networkClassName);
            LoadFunnel.LoadAttempted(network);
        }

        public void HandleBannerAttemptSucceeded(string creativeId)
        {
            LoadFunnel.LoadAttemptSucceeded(creativeId);
        }

        public void HandleBannerAttemptFailed(string error)
        {
            LoadFunnel.LoadAttemptFailed(error);
        }

        public void HandleBannerReady(string msg)
        {
            LoadFunnel.SetIsLoaded();
            AdsManager.ExecuteOnBannerAdLoaded(msg);
            // Order: mark loaded, raise the loaded event, run the will-show step that readies the
            // show funnel from the load funnel, update the cap variables, then mark showing.
            HandleBannerWillAppear(string.Empty);

            // Updates the general banner cap variable and the one for the show funnel's placement.
            AdVariableManager.Instance.UpdateVariable("ads_banner_cap");
            AdVariableManager.Instance.UpdateVariable("ads_banner_cap_", ShowFunnel.Placement);

            ShowFunnel.SetIsShowing();
        }

        public void HandleBannerFailed(string msg)
        {
            // Serves adapter failures and the local skips in Load alike; listeners can tell them
            // apart only by the message.
            LoadFunnel.SetIsFailed(msg);
            AdsManager.ExecuteOnBannerAdLoadFailed(msg);
        }

        public void HandleBannerDismissed(string msg)
        {
            ShowFunnel.SetIsDismissed();
            AdsManager.ExecuteOnBannerFinished(msg);
        }

        public void HandleBannerTapped(string msg)
        {
            ShowFunnel.Tapped();
        }

        public void HandleBannerWillAppear(string msg)
        {
            ShowFunnel.SetIsReady(LoadFunnel);
            // Network and creative id are read from the load funnel.
            AdsManager.ExecuteOnBannerWillShow(LoadFunnel.Network.ToString(), LoadFunnel.CreativeId);
        }
    }
}
