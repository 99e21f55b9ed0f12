// Stand-in for the ad networks behind the ads layer (the MoPub and Tapjoy plug-ins) on a player without them: no ad is filled or shown; see README.md.
using UnityEngine;

namespace TelriLia
{
    /// <summary>
    /// Answers each load as the networks' plug-in does, by a message to the ad type's manager object:
    /// the load failed with NO_FILL. Nothing is ever available, so nothing is shown; the other calls
    /// are the editor's (logged only).
    /// </summary>
    public class NoFillAdapter : EditorAdapter
    {
        private readonly AdMediator _mediator;

        public NoFillAdapter(AdMediator mediator)
        {
            _mediator = mediator;
        }

        public override void LoadInterstitial(string adUnitId)
        {
            NoFill("InterstitialAdsManager", "HandleFailed");
        }

        public override void LoadBanner(string adUnitId)
        {
            NoFill("BannerAdsManager", "HandleBannerFailed");
        }

        public override void LoadRewarded(string adUnitId)
        {
            NoFill("RewardedAdsManager", "HandleFailed");
        }

        public override void LoadOfferWall()
        {
            NoFill("OfferwallAdsManager", "HandleFailed");
        }

        public override AdMediator GetAdMediator()
        {
            return _mediator;
        }

        private static void NoFill(string managerObject, string handler)
        {
            GameObject manager = GameObject.Find(managerObject);
            if (manager != null)
            {
                manager.SendMessage(handler, AdFailureReason.NO_FILL.ToString());
            }
        }
    }
}
