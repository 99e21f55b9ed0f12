/*
 * Fits rewarded ads into the shared full-screen ad flow. The base class runs loading and showing
 * through the overridden hooks, which use the adapter's rewarded calls with the base's AdUnitId
 * and send failures to AdsManager's rewarded callbacks. Ready, shown and dismissed run the base
 * handler before raising their callback, while HandleRewarded stands apart and only raises the
 * reward callback.
 */
namespace TelriLia
{
    public class RewardedAdsManager : FullScreenAdsManager
    {
        protected override AdType ClassAdType()
        {
            return AdType.REWARDED;
        }

        protected override void AdapterLoad()
        {
            // AdUnitId comes from the base class, so the rewarded load asks the adapter for that
            // specific unit.
            Adapter.LoadRewarded(AdUnitId);
        }

        protected override void AdapterShow()
        {
            Adapter.ShowRewarded();
        }

        protected override void LoadFailed(string reason)
        {
            AdsManager.ExecuteOnRewardedLoadFailed(reason);
        }

        protected override void ShowFailed(string reason)
        {
            AdsManager.ExecuteOnRewardedShowFailed(reason);
        }

        public void SkipLoadRewardedOpportunity(Placement placement, string reason)
        {
            SkipLoadOpportunity(placement, reason);
        }

        public void SkipShowRewardedOpportunity(Placement placement, string reason)
        {
            SkipShowOpportunity(placement, reason);
        }

        public void TrackShowRewardedFailed(string reason)
        {
            TrackShowFailed(reason);
        }

        public bool IsRewardedAvailable()
        {
            // True only when the base class reports an ad loaded and the adapter also reports a
            // rewarded ad available.
            return isLoadedAd() && Adapter.IsRewardedAvailable();
        }

        public override void HandleReady(string msg)
        {
            base.HandleReady(msg);
            AdsManager.ExecuteOnRewardedLoaded(msg);
        }

        public override void HandleShown(string msg)
        {
            base.HandleShown(msg);
            AdsManager.ExecuteOnRewardedShown(msg);
        }

        /// <summary>
        /// This is not an override and calls no base handler, so granting a reward changes no state
        /// in the base class; it only raises the reward callback, which takes no message.
        /// </summary>
        public void HandleRewarded(string msg)
        {
            AdsManager.ExecuteOnRewardedReward();
        }

        public override void HandleDismissed(string msg)
        {
            // The base handler runs before the finished callback, so listeners of that callback
            // see whatever the base handler has already done.
            base.HandleDismissed(msg);
            AdsManager.ExecuteOnRewardedFinished(msg);
        }
    }
}
