/*
 * Holds the SDK's tunable settings as public fields on a MonoBehaviour, each paired with a
 * constant giving its default. Awake fills every field from those constants through the virtual
 * SetDefaults, so values set in the Inspector are replaced when the component wakes.
 * SPRemoteConfig derives from this class and later overwrites the fields from downloaded or cached
 * data.
 */
using UnityEngine;

namespace Cymetec
{
    public class SPDefaultConfig : MonoBehaviour {
        /// <summary>
        /// SPRemoteConfig compares this against elapsed TotalMinutes, so it counts minutes.
        /// </summary>
        public const float DEFAULT_CONFIG_FRESHNESS = 60f;
        public float configFreshness;

        public const float DEFAULT_HEARTBEAT_INTERVAL = 10f;
        public const bool DEFAULT_HEARTBEAT_ENABLED = false;
        /// <summary>
        /// 100 also serves as the marker SPRemoteConfig uses for a sampling id not yet drawn.
        /// </summary>
        public const int DEFAULT_HEARTBEAT_SAMPLING_ID = 100;
        public const float DEFAULT_HEARTBEAT_BACKFILL_THRESHOLD = 60f;
        public float heartbeatPulseInterval;
        public bool heartbeatPulseEnabled;
        public int heartbeatSamplingId;
        public float heartbeatBackfillThreshold;

        public const bool DEFAULT_REPORT_CLIENT_METRICS_ENABLED = false;
        public const int DEFAULT_CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE = 10;
        public const int DEFAULT_CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE = 10;
        public bool reportClientMetricsEnabled;
        public int clientMetricsSamplingEventPercentage;
        public int clientMetricsSamplingDevicePercentage;

        public const bool DEFAULT_PERFORMANCE_FPS_REPORTING_ENABLED = false;
        public const float DEFAULT_PERFORMANCE_FPS_REPORTING_INTERVAL = 60f;
        public bool performanceFPSReportingEnabled;
        public float performanceFPSReportingInterval;

        /// <summary>
        /// An override that skips base.Awake and SetDefaults leaves the fields at their serialized
        /// values.
        /// </summary>
        protected virtual void Awake() {
            SetDefaults();
        }

        protected virtual void SetDefaults() {
            configFreshness = DEFAULT_CONFIG_FRESHNESS;
            heartbeatPulseInterval = DEFAULT_HEARTBEAT_INTERVAL;
            heartbeatPulseEnabled = DEFAULT_HEARTBEAT_ENABLED;
            heartbeatSamplingId = DEFAULT_HEARTBEAT_SAMPLING_ID;
            heartbeatBackfillThreshold = DEFAULT_HEARTBEAT_BACKFILL_THRESHOLD;
            performanceFPSReportingEnabled = DEFAULT_PERFORMANCE_FPS_REPORTING_ENABLED;
            performanceFPSReportingInterval = DEFAULT_PERFORMANCE_FPS_REPORTING_INTERVAL;
            reportClientMetricsEnabled = DEFAULT_REPORT_CLIENT_METRICS_ENABLED;
            clientMetricsSamplingEventPercentage = DEFAULT_CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE;
            clientMetricsSamplingDevicePercentage = DEFAULT_CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE;
        }
    }
}
