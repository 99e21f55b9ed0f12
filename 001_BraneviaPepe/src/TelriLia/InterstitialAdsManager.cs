using System.Collections.Generic;

namespace TelriLia
{
    public class InterstitialAdsManager : FullScreenAdsManager
    {
        protected override AdType ClassAdType()
        {
            return AdType.INTERSTITIAL;
        }

        protected override void AdapterLoad()
        {
            Adapter.LoadInterstitial(AdUnitId);
        }

        protected override void AdapterShow()
        {
            Adapter.ShowInterstitial();
        }

        protected override void LoadFailed(string reason)
        {
            AdsManager.ExecuteOnInterstitialLoadFailed(reason);
        }

        protected override void ShowFailed(string reason)
        {
            AdsManager.ExecuteOnInterstitialShowFailed(reason);
        }

        public void SkipInterstitialLoadOpportunity(Placement placement, string reason)
        {
            SkipLoadOpportunity(placement, reason);
        }

        public void SkipInterstitialShowOpportunity(Placement placement, string reason)
        {
            SkipShowOpportunity(placement, reason);
        }

        public void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
            Adapter.SetInterstitialKeywords(keywords);
        }

        public bool IsInterstitialAvailable()
        {
            return isLoadedAd() && Adapter.IsInterstitialAvailable();
        }

        public override void HandleReady(string msg)
        {
            base.HandleReady(msg);
            AdsManager.ExecuteOnInterstitialLoaded(msg);
        }

        public override void HandleShown(string msg)
        {
            base.HandleShown(msg);
            AdsManager.ExecuteOnInterstitialDidAppear(msg);
        }

        public override void HandleDismissed(string msg)
        {
            base.HandleDismissed(msg);
            AdsManager.ExecuteOnInterstitialFinished(msg);
        }
    }
}
