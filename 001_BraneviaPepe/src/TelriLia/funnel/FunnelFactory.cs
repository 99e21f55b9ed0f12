/*
 * Builds load and show funnels that all share the one EventPayloadFactory given at construction,
 * so callers pass only the placement, mediator and ad type. Each call returns a new funnel; none
 * is cached or reused.
 */
using Cymetec.CymetecAnalytics;

namespace TelriLia.funnel
{
    public class FunnelFactory
    {
        private readonly EventPayloadFactory _payloadFactory;

        public FunnelFactory(EventPayloadFactory payloadFactory)
        {
            _payloadFactory = payloadFactory;
        }

        public LoadFunnel CreateLoadFunnel(Placement placement, AdMediator mediator, AdType adType)
        {
            return new LoadFunnel(_payloadFactory, placement, mediator, adType);
        }

        public ShowFunnel CreateShowFunnel(Placement placement, AdMediator mediator, AdType adType)
        {
            return new ShowFunnel(_payloadFactory, placement, mediator, adType);
        }
    }
}
