using Cymetec.CymetecAnalytics;

namespace TelriLia.funnel
{
    /// <summary>Showing one ad: requested, ready, on screen, tapped, then dismissed or failed.</summary>
    public class ShowFunnel : AdFunnel
    {
        private bool _requested;
        private bool _ready;
        private bool _showing;

        public ShowFunnel(EventPayloadFactory payloadFactory, Placement placement, AdMediator mediator, AdType adType)
            : base(payloadFactory, placement, mediator, adType)
        {
        }

        protected override AdEvent OppReachedEvent
        {
            get { return AdEvent.AD_DISPLAY_OPP_REACHED; }
        }

        public bool IsShowing()
        {
            return _showing;
        }

        /// <summary>Requested and not yet dismissed or failed.</summary>
        public bool IsInShowingProcess()
        {
            return _requested || _ready || _showing;
        }

        /// <summary>A skipped opportunity; an expired one is an opportunity that passed unused.</summary>
        public void SetIsOppSkipped(string reason, bool expire)
        {
            Track(AdEvent.AD_DISPLAY_OPP_SKIPPED, expire ? "expired" : reason);
        }

        public void SetIsRequested(string adUnitId)
        {
            AdUnitId = adUnitId;
            _requested = true;
            Track(AdEvent.AD_DISPLAY_REQUESTED, null);
        }

        /// <summary>The loaded ad of the load funnel is the one to show.</summary>
        public void SetIsReady(LoadFunnel loadFunnel)
        {
            _ready = true;
            Network = loadFunnel.Network;
            CreativeId = loadFunnel.CreativeId;
        }

        public void SetIsShowing()
        {
            _showing = true;
            Track(AdEvent.AD_DISPLAYED, null);
        }

        public void Tapped()
        {
            Track(AdEvent.AD_CLICKED, null);
        }

        public void SetIsFailed(string reason)
        {
            _requested = _ready = _showing = false;
            Track(AdEvent.AD_DISPLAY_FAILED, reason);
        }

        public void SetIsDismissed()
        {
            _requested = _ready = _showing = false;
            Track(AdEvent.AD_DISMISSED, null);
        }
    }
}
