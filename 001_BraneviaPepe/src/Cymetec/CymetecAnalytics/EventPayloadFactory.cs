/*
 * Builds ad analytics events, turning each enum argument into its name and adding the placement
 * name, ids and funnel as parameters.
 */
using System.Collections.Generic;
using TelriLia;

namespace Cymetec.CymetecAnalytics
{
    /// <summary>Builds the "sys.ad" events that the ad funnels send, one per step of an ad.</summary>
    public class EventPayloadFactory
    {
        public EventPayload CreateAdEvent(AdEvent adEvent, AdType adType, AdMediator mediator, AdNetwork network,
            Placement placement, string adUnitId, string creativeId, string funnelId, string failureReason)
        {
            // Null ad unit and creative ids are sent as empty strings; funnelId is sent as given.
            var parameters = new Dictionary<string, object>
            {
                { AnalyticsSystemNames.ParamAdEvent, adEvent.ToString() },
                { AnalyticsSystemNames.ParamAdType, adType.ToString() },
                { AnalyticsSystemNames.ParamAdMediator, mediator.ToString() },
                { AnalyticsSystemNames.ParamAdNetwork, network.ToString() },
                { "placement", placement.Name },
                { "ad_unit_id", adUnitId ?? string.Empty },
                { "creative_id", creativeId ?? string.Empty },
                { "funnel_id", funnelId }
            };
            // The failure reason key appears only when a reason is given, so successful steps
            // carry no such parameter.
            if (!string.IsNullOrEmpty(failureReason))
            {
                parameters[AnalyticsSystemNames.ParamAdFailureReason] = failureReason;
            }
            return new EventPayload(AnalyticsSystemNames.Ad, parameters);
        }
    }
}
