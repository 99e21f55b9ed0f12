using System;
using Cymetec;
using Cymetec.CymetecAnalytics;

namespace TelriLia.funnel
{
    /// <summary>
    /// The steps of one ad at one placement, from the opportunity to its end; each step is sent
    /// to analytics as a "sys.ad" event carrying this funnel's id.
    /// </summary>
    public abstract class AdFunnel
    {
        private readonly EventPayloadFactory _payloadFactory;

        protected AdFunnel(EventPayloadFactory payloadFactory, Placement placement, AdMediator mediator, AdType adType)
        {
            _payloadFactory = payloadFactory;
            Placement = placement;
            Mediator = mediator;
            AdType = adType;
            FunnelId = Guid.NewGuid().ToString("N");
        }

        public string FunnelId { get; private set; }

        public Placement Placement { get; private set; }

        public AdMediator Mediator { get; private set; }

        public AdType AdType { get; private set; }

        public AdNetwork Network { get; protected set; }

        public string CreativeId { get; protected set; }

        public string AdUnitId { get; protected set; }

        /// <summary>Whether this opportunity was reached while an ad of the type was already on screen.</summary>
        public bool FromRefresh { get; private set; }

        private bool _oppReached;

        public bool IsOppReached()
        {
            return _oppReached;
        }

        public void SetIsOppReached(bool fromRefresh)
        {
            _oppReached = true;
            FromRefresh = fromRefresh;
            Track(OppReachedEvent, null);
        }

        protected abstract AdEvent OppReachedEvent { get; }

        protected void Track(AdEvent adEvent, string failureReason)
        {
            var payload = _payloadFactory.CreateAdEvent(adEvent, AdType, Mediator, Network, Placement, AdUnitId, CreativeId, FunnelId, failureReason);
            CymetecPlatform.Instance.TrackCustomEvent(payload.EventName, payload.Parameters, false);
        }
    }
}
