/*
 * Fits the offerwall into the shared full-screen ad flow. The base class runs loading and showing
 * through the overridden hooks below, which call the adapter's offerwall methods and send failures
 * to AdsManager's offerwall callbacks. The ready, shown and dismissed handlers each run the base
 * handler first and then raise the matching offerwall callback with the same message.
 */
namespace TelriLia
{
    public class OfferwallAdsManager : FullScreenAdsManager
    {
        protected override AdType ClassAdType()
        {
            return AdType.OFFERWALL;
        }

        protected override void AdapterLoad()
        {
            // Unlike the rewarded load, this adapter call is given no ad unit id.
            Adapter.LoadOfferWall();
        }

        protected override void AdapterShow()
        {
            Adapter.ShowOfferWall();
        }

        protected override void LoadFailed(string reason)
        {
            AdsManager.ExecuteOnOfferWallLoadFailed(reason);
        }

        protected override void ShowFailed(string reason)
        {
            AdsManager.ExecuteOnOfferWallShowFailed(reason);
        }

        public void SkipLoadOfferWallOppurtunity(Placement placement, string reason)
        {
            SkipLoadOpportunity(placement, reason);
        }

        public void SkipShowOfferWallOpportunity(Placement placement, string reason)
        {
            SkipShowOpportunity(placement, reason);
        }

        public void TrackShowOfferWallFailed(Placement placement, string reason)
        {
            TrackShowFailed(reason);
        }

        /// <summary>
        /// True only when both agree: the base class reports an ad loaded and the adapter still
        /// reports an offerwall available.
        /// </summary>
        public bool IsOfferWallAvailable()
        {
            return isLoadedAd() && Adapter.IsOfferwallAvailable();
        }

        public override void HandleReady(string msg)
        {
            // The base handler finishes before the callback fires, so listeners of the loaded
            // callback see whatever the base handler has already done.
            base.HandleReady(msg);
            AdsManager.ExecuteOnOfferWallLoaded(msg);
        }

        public override void HandleShown(string msg)
        {
            base.HandleShown(msg);
            AdsManager.ExecuteOnOfferWallShown(msg);
        }

        public override void HandleDismissed(string msg)
        {
            base.HandleDismissed(msg);
            AdsManager.ExecuteOnOfferWallFinished(msg);
        }
    }
}
