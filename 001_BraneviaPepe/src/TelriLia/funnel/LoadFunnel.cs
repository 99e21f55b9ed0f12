/*
 * Records the loading of one ad as analytics events through the AdFunnel base's Track, and keeps
 * two flags that callers can poll. SetIsLoading stores the ad unit id and raises the loading flag.
 * The attempt methods store the network or creative id on the base before tracking. SetIsLoaded
 * and SetIsFailed end the load by setting both flags.
 */
using Cymetec.CymetecAnalytics;

namespace TelriLia.funnel
{
    /// <summary>Loading one ad: requested, each network attempt, then loaded or failed.</summary>
    public class LoadFunnel : AdFunnel
    {
        private bool _loading;
        private bool _loaded;

        public LoadFunnel(EventPayloadFactory payloadFactory, Placement placement, AdMediator mediator, AdType adType)
            : base(payloadFactory, placement, mediator, adType)
        {
        }

        protected override AdEvent OppReachedEvent
        {
            get { return AdEvent.AD_LOAD_OPP_REACHED; }
        }

        public bool IsLoading()
        {
            return _loading;
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>
        /// A skipped opportunity only tracks an event; neither flag changes.
        /// </summary>
        public void SetIsOppSkipped(string reason)
        {
            Track(AdEvent.AD_LOAD_OPP_SKIPPED, reason);
        }

        public void SetIsLoading(string adUnitId)
        {
            // Like Network and CreativeId below, the value is stored on the base before Track is
            // called.
            AdUnitId = adUnitId;
            _loading = true;
            Track(AdEvent.AD_LOAD_REQUESTED, null);
        }

        public void LoadAttempted(AdNetwork network)
        {
            Network = network;
            Track(AdEvent.AD_ATTEMPTED, null);
        }

        public void LoadAttemptSucceeded(string creativeId)
        {
            CreativeId = creativeId;
            Track(AdEvent.AD_ATTEMPT_SUCCEEDED, null);
        }

        public void LoadAttemptFailed(string error)
        {
            // A failed attempt leaves _loading true; the load as a whole ends only through
            // SetIsLoaded or SetIsFailed.
            Track(AdEvent.AD_ATTEMPT_FAILED, error);
        }

        public void SetIsLoaded()
        {
            _loading = false;
            // Clearing _loading here and in SetIsFailed means these methods never leave both flags
            // true.
            _loaded = true;
            Track(AdEvent.AD_LOADED, null);
        }

        public void SetIsFailed(string reason)
        {
            _loading = false;
            _loaded = false;
            Track(AdEvent.AD_LOAD_FAILED, reason);
        }

        public void SetIsFailed(AdFailureReason reason)
        {
            // The enum member's name becomes the reason text.
            SetIsFailed(reason.ToString());
        }
    }
}
