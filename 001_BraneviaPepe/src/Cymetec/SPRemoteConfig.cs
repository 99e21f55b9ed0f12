/*
 * Fetches the SDK's remote settings and applies them to the fields inherited from SPDefaultConfig,
 * with PlayerPrefs as a cache between runs. LoadRemoteConfiguration first makes sure a heartbeat
 * sampling id exists, then either reloads the cached values when the last download is recent
 * enough, or starts a coroutine that downloads the JSON and hands it to ProcessSDKConfig.
 * ParseJsonConfig copies recognized members over the current fields, passes the raw text to the ad
 * network manager, validates ranges, and either caches the result or falls back to the cache. The
 * stored callback runs once cached or downloaded values are in place.
 */
using UnityEngine;
using System.Collections;
using System;
using Cymetec_SimpleJSON;
using UnityEngine.Networking;
using System.Globalization;

namespace Cymetec
{
    public class SPRemoteConfig : SPDefaultConfig {
        public delegate void ConfigLoadedCallback();

        /// <summary>
        /// These keys name the cached settings in PlayerPrefs; CONFIG_FRESHNESS_KEY doubles as the
        /// marker that a cache exists at all, and LAST_DOWNLOAD_KEY holds the UTC time of the last
        /// download attempt as an invariant-culture string.
        /// </summary>
        private const string CONFIG_FRESHNESS_KEY = "SP.Config.ConfigFreshness";
        private const string LAST_DOWNLOAD_KEY = "SP.Config.LastDownload";
        private const string HEARTBEAT_ENABLED_KEY = "SP.Heartbeat.Enabled";
        private const string HEARTBEAT_INTERVAL_KEY = "SP.Heartbeat.Interval";
        private const string HEARTBEAT_SAMPLING_ID_KEY = "SP.Heartbeat.SamplingId";
        private const string HEARTBEAT_BACKFILL_THRESHOLD_KEY = "SP.Heartbeat.BackfillThreshold";
        private const string PERFORMANCE_FPS_REPORTING_ENABLED_KEY = "SP.Performance.FPSReportingEnabled";
        private const string PERFORMANCE_FPS_REPORTING_INTERVAL_KEY = "SP.Performance.FPSReportingInterval";
        private const string CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE_KEY = "SP.ClientMetrics.SamplingEventPercentage";
        private const string CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE_KEY = "SP.ClientMetrics.SamplingDevicePercentage";

        // Key used to indicate if the player will be tracked with the new Metrics logic
        public const string SHOULD_DEVICE_TRACK_METRICS = "SP.Metrics.DeviceTracking";

        /// <summary>
        /// Owned by this component; its network table is rebuilt from the downloaded JSON in
        /// ParseJsonConfig and from its own cache in LoadCachedConfig.
        /// </summary>
        private SPAdNetworkConfigManager adConfigManager = new SPAdNetworkConfigManager();
        public SPAdNetworkConfigManager AdConfigManager {
            get { return adConfigManager; }
        }

        private const string VERSION = "v1";
        /// <summary>
        /// Read each time a URL is built, from the SdkConfigUrl setting of
        /// CymetecPlatform.Instance.SDKConfig.
        /// </summary>
        private static string URL_ROOT { get { return CymetecPlatform.Instance.SDKConfig.SdkConfigUrl; } }
        /// <summary>
        /// Only one callback is held: each LoadRemoteConfiguration call replaces it, and
        /// ProcessSDKConfig invokes whichever is stored when a download finishes.
        /// </summary>
        private ConfigLoadedCallback configLoadedCallback;

        /// <summary>
        /// With forceRefresh true a download always starts; otherwise the cache is used if fresh.
        /// On the cache path the callback runs before this method returns; on the download path it
        /// runs later from a coroutine, which needs this component's GameObject to be active for
        /// StartCoroutine to work.
        /// </summary>
        public void LoadRemoteConfiguration(bool forceRefresh, ConfigLoadedCallback callback = null) {
            configLoadedCallback = callback;

            // Runs before any config is read so that ParseJsonConfig compares a real id against
            // the sampling percentage.
            GenerateRandomHeartbeatSamplingId();

            string fullConfigUrl = GenerateConfigurationUrl();
            if (forceRefresh) {
                // Always make the Network call if forced refresh is set
                LoadLatestRemoteVersion(fullConfigUrl);
            } else if(ShouldUseCachedConfig()) {
                LoadCachedConfig();

                if (configLoadedCallback != null) {
                    configLoadedCallback();
                }
            } else {
                LoadLatestRemoteVersion(fullConfigUrl);
            }
        }

        /// <summary>
        /// Compares minutes since the stored download time with the current configFreshness field,
        /// which on the first call of a run still holds the SPDefaultConfig default. With freshness
        /// 60, a download 45 minutes ago gives 45 &lt;= 60 and the cache is used; 61 minutes gives
        /// false and a new download.
        /// </summary>
        protected virtual bool ShouldUseCachedConfig() {
            if (PlayerPrefs.HasKey(LAST_DOWNLOAD_KEY)) {
                try {
                    DateTime lastDownload = DateTime.Parse(PlayerPrefs.GetString(LAST_DOWNLOAD_KEY), CultureInfo.InvariantCulture);
                    TimeSpan difference = DateTime.UtcNow - lastDownload;
                    return difference.TotalMinutes <= configFreshness;
                } catch {
                    // A corrupted stored value must never cause the SDK to fail to load.
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the cached settings, including the sampling id and last download time, and
        /// resets the fields to defaults; the ad network JSON cached by adConfigManager and its
        /// in-memory table are left as they are.
        /// </summary>
        public void UnloadRemoteConfiguration() {
            ClearCache();
            SetDefaults();
        }

        protected virtual string GenerateConfigurationUrl() {
            string bundleId = NativeInfo.GetPackageName(true);
            string platform = NativeInfo.GetPlatform();
            // Produces URL_ROOT/v1/<bundle id>/<platform>/cymetec_sdk_config.json with
            // invariant-culture formatting.
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/{3}/cymetec_sdk_config.json", URL_ROOT, VERSION, bundleId, platform);
        }

        private void LoadLatestRemoteVersion(string configurationUrl) {
            StartCoroutine(LoadSDKConfig(configurationUrl));
        }

        protected virtual IEnumerator LoadSDKConfig(string configurationUrl) {
            // Appending time= with the current tick count makes every request URL unique; the
            // using block disposes the request after ProcessSDKConfig returns.
            using (UnityWebRequest www = UnityWebRequest.Get(string.Format(CultureInfo.InvariantCulture, "{0}?time={1}", configurationUrl, DateTime.Now.Ticks))) {
                yield return www.SendWebRequest();

                string rawJson = www.downloadHandler.text;

                // A network failure and an HTTP error status both count as failures, whatever text
                // the body holds.
                bool isError = www.isNetworkError || www.isHttpError;
                ProcessSDKConfig(isError, rawJson);
            }
        }

        /// <summary>
        /// Parses the downloaded configuration file
        /// </summary>
        /// <param name="errorDetected">whether the download failed</param>
        /// <param name="rawJson">configuration file</param>
        protected virtual void ProcessSDKConfig(bool errorDetected, string rawJson) {
            // A download failure goes straight to the cache; parse and validation failures reach
            // the same fallback from inside ParseJsonConfig.
            if (!errorDetected && rawJson != null) {
                // Process config downloaded fresh from the CDN
                ParseJsonConfig(rawJson);
            } else {
                FallbackToCachedConfig("Failed to download config file from AWS, falling back to cached or default settings.");
            }

            // Regardless of parsing, treat this attempt to check for configuration as successful
            // Configuration will be checked again after defined configFreshness
            PlayerPrefs.SetString(LAST_DOWNLOAD_KEY, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));

            if (configLoadedCallback != null) {
                configLoadedCallback();
            }
        }

        private void GenerateRandomHeartbeatSamplingId() {
            // The stored id persists across runs, and the default 100 stands for none drawn yet,
            // so the first call, and the first after ClearCache deletes the key, draws a new one.
            heartbeatSamplingId = PlayerPrefs.GetInt(HEARTBEAT_SAMPLING_ID_KEY, DEFAULT_HEARTBEAT_SAMPLING_ID);
            if (heartbeatSamplingId == DEFAULT_HEARTBEAT_SAMPLING_ID) {
                // Generate random sampling id
                heartbeatSamplingId = UnityEngine.Random.Range(1, 100);
                PlayerPrefs.SetInt(HEARTBEAT_SAMPLING_ID_KEY, heartbeatSamplingId);
                PlayerPrefs.Save();
            }
        }

        protected void ParseJsonConfig(string rawText) {
            try {
                JSONNode root = JSON.Parse(rawText);
                // All three sections must be present or the whole download is rejected;
                // client_metrics is optional. Within a section, a missing member keeps the field's
                // current value.
                if (root != null && root["heartbeat"] != null && root["general"] != null && root["performance_reporting"] != null) {
                    JSONNode generalConfig = root["general"];
                    if (generalConfig["config_freshness"] != null) {
                        configFreshness = generalConfig["config_freshness"].AsFloat;
                    }

                    JSONNode heartbeatConfig = root["heartbeat"];
                    // Starts at 0, so a config without samplingPercentage turns heartbeat off on
                    // every device, since every drawn id is at least 1.
                    int heartbeatSamplingPercentage = 0;

                    if (heartbeatConfig["enabled"] != null) {
                        heartbeatPulseEnabled = heartbeatConfig["enabled"].AsBool;
                    }

                    if (heartbeatConfig["interval"] != null) {
                        heartbeatPulseInterval = heartbeatConfig["interval"].AsFloat;
                    }

                    if (heartbeatConfig["backfill_threshold"] != null) {
                        heartbeatBackfillThreshold = heartbeatConfig["backfill_threshold"].AsFloat;
                    }

                    if (heartbeatConfig["samplingPercentage"] != null) {
                        heartbeatSamplingPercentage = heartbeatConfig["samplingPercentage"].AsInt;
                    }

                    // Devices whose id exceeds the percentage opt out: with percentage 40, id 37
                    // keeps the downloaded enabled flag while id 52 is forced off. This runs after
                    // enabled is read, so it overrides it.
                    if (heartbeatSamplingId > heartbeatSamplingPercentage) {
                        heartbeatPulseEnabled = false;
                    }

                    JSONNode performanceReportingConfig = root["performance_reporting"];

                    if (performanceReportingConfig["fps_reporting_enabled"] != null) {
                        performanceFPSReportingEnabled = performanceReportingConfig["fps_reporting_enabled"].AsBool;
                    }
                    if (performanceReportingConfig["fps_reporting_interval"] != null) {
                        performanceFPSReportingInterval = performanceReportingConfig["fps_reporting_interval"].AsFloat;
                    }

                    // Client Metrics configurations
                    if (root["client_metrics"] != null) {
                        JSONNode clientMetricsConfig = root["client_metrics"];

                        if (clientMetricsConfig["reporting_enabled"] != null) {
                            reportClientMetricsEnabled = clientMetricsConfig["reporting_enabled"].AsBool;
                        }
                        if (clientMetricsConfig["sampling_event_percentage"] != null) {
                            clientMetricsSamplingEventPercentage = clientMetricsConfig["sampling_event_percentage"].AsInt;
                        }
                        if (clientMetricsConfig["sampling_device_percentage"] != null) {
                            clientMetricsSamplingDevicePercentage = clientMetricsConfig["sampling_device_percentage"].AsInt;
                        }
                    }

                    // The ad manager parses and caches this same raw text before validation, so if
                    // a fallback below finds an existing cache, InitFromCache rebuilds the ad
                    // table from this download when it held ads.networks.
                    adConfigManager.InitFromJson(rawText);

                    // ValidateConfig has already replaced out-of-range values with defaults, but a
                    // false result still sends control to the cache fallback.
                    if(ValidateConfig()) {
                        CacheConfig();
                    }else{
                        FallbackToCachedConfig("Invalid config file values, falling back to cached or default settings.");
                    }

                } else {
                    FallbackToCachedConfig("Invalid config file - unable to parse heartbeat or general object, falling back to cached or default settings.");
                }
            } catch {
                // Any exception from parsing or reading members ends here with the same fallback.
                FallbackToCachedConfig("Invalid config file - unable to parse config file, falling back to cached or default settings.");
            }
        }

        /// <summary>
        /// Validate the configuration by checking that values are within accepted ranges, and reset to default if they aren't.
        /// </summary>
        private bool ValidateConfig() {
            // Every out-of-range field is reset, not only the first one found, and a single reset
            // is enough to make the result false.
            bool areAllValid = true;

            if (configFreshness <= 0) {
                areAllValid = false;
                configFreshness = DEFAULT_CONFIG_FRESHNESS;
            }

            // Heartbeat Pulse Interval must be a value between 1 and 60, since it impacts memory footprint for persistency negatively
            if (heartbeatPulseInterval < 1f || heartbeatPulseInterval > 60f) {
                areAllValid = false;
                heartbeatPulseInterval = DEFAULT_HEARTBEAT_INTERVAL;
            }

            // The id comes from PlayerPrefs rather than the download; the 100 marker lies inside
            // the accepted range.
            if (heartbeatSamplingId < 1 || heartbeatSamplingId > 100) {
                areAllValid = false;
                heartbeatSamplingId = DEFAULT_HEARTBEAT_SAMPLING_ID;
            }

            if (heartbeatBackfillThreshold < 1f || heartbeatBackfillThreshold > 60f) {
                areAllValid = false;
                heartbeatBackfillThreshold = DEFAULT_HEARTBEAT_BACKFILL_THRESHOLD;
            }

            // The FPS interval and both client metrics percentages have only a lower bound.
            if(performanceFPSReportingInterval < 1f) {
                areAllValid = false;
                performanceFPSReportingInterval = DEFAULT_PERFORMANCE_FPS_REPORTING_INTERVAL;
            }

            if (clientMetricsSamplingEventPercentage < 1) {
                areAllValid = false;
                clientMetricsSamplingEventPercentage = DEFAULT_CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE;
            }

            if (clientMetricsSamplingDevicePercentage < 1) {
                areAllValid = false;
                clientMetricsSamplingDevicePercentage = DEFAULT_CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE;
            }

            return areAllValid;
        }

        /// <summary>
        /// Logs the reason as a warning, then restores cached values, or caches the current ones if
        /// no cache exists yet.
        /// </summary>
        private void FallbackToCachedConfig(string errorMessage) {
            SPLogger.LogWarning(errorMessage);
            LoadCachedConfig();
        }

        private void CacheConfig() {
            PlayerPrefs.SetFloat(CONFIG_FRESHNESS_KEY, configFreshness);
            // Booleans are stored as the lowercase strings true and false, which LoadCachedConfig
            // compares against.
            PlayerPrefs.SetString(HEARTBEAT_ENABLED_KEY, heartbeatPulseEnabled.ToString().ToLowerInvariant());
            PlayerPrefs.SetFloat(HEARTBEAT_INTERVAL_KEY, heartbeatPulseInterval);
            PlayerPrefs.SetInt(HEARTBEAT_SAMPLING_ID_KEY, heartbeatSamplingId);
            PlayerPrefs.SetFloat(HEARTBEAT_BACKFILL_THRESHOLD_KEY, heartbeatBackfillThreshold);
            PlayerPrefs.SetString(PERFORMANCE_FPS_REPORTING_ENABLED_KEY, performanceFPSReportingEnabled.ToString().ToLowerInvariant());
            PlayerPrefs.SetFloat(PERFORMANCE_FPS_REPORTING_INTERVAL_KEY, performanceFPSReportingInterval);
            PlayerPrefs.SetInt(CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE_KEY, clientMetricsSamplingEventPercentage);
            PlayerPrefs.SetInt(CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE_KEY, clientMetricsSamplingDevicePercentage);
            PlayerPrefs.Save();
        }

        private void LoadCachedConfig() {
            // With no cache, the current field values, whatever earlier steps left in them, are
            // written as the cache and the ad table is not reloaded. Otherwise every setting is
            // read back with its default as fallback, and the ad table is rebuilt from its own
            // cache.
            if (!PlayerPrefs.HasKey(CONFIG_FRESHNESS_KEY)) {
                // no cached config - cache defaults
                CacheConfig();
            } else {
                configFreshness = PlayerPrefs.GetFloat(CONFIG_FRESHNESS_KEY, DEFAULT_CONFIG_FRESHNESS);
                heartbeatPulseEnabled = PlayerPrefs.GetString(HEARTBEAT_ENABLED_KEY, DEFAULT_HEARTBEAT_ENABLED.ToString().ToLowerInvariant()) == "true";
                heartbeatPulseInterval = PlayerPrefs.GetFloat(HEARTBEAT_INTERVAL_KEY, DEFAULT_HEARTBEAT_INTERVAL);
                heartbeatSamplingId = PlayerPrefs.GetInt(HEARTBEAT_SAMPLING_ID_KEY, DEFAULT_HEARTBEAT_SAMPLING_ID);
                heartbeatBackfillThreshold = PlayerPrefs.GetFloat(HEARTBEAT_BACKFILL_THRESHOLD_KEY, DEFAULT_HEARTBEAT_BACKFILL_THRESHOLD);
                performanceFPSReportingEnabled = PlayerPrefs.GetString(PERFORMANCE_FPS_REPORTING_ENABLED_KEY, DEFAULT_HEARTBEAT_ENABLED.ToString().ToLowerInvariant()) == "true";
                performanceFPSReportingInterval = PlayerPrefs.GetFloat(PERFORMANCE_FPS_REPORTING_INTERVAL_KEY,DEFAULT_PERFORMANCE_FPS_REPORTING_INTERVAL);
                clientMetricsSamplingEventPercentage = PlayerPrefs.GetInt(CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE_KEY, DEFAULT_CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE);
                clientMetricsSamplingDevicePercentage = PlayerPrefs.GetInt(CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE_KEY, DEFAULT_CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE);
                adConfigManager.InitFromCache();
            }
        }

        private void ClearCache() {
            // Removing LAST_DOWNLOAD_KEY makes the next non-forced load download again, and
            // removing the sampling id key makes it draw a new id.
            PlayerPrefs.DeleteKey(LAST_DOWNLOAD_KEY);
            PlayerPrefs.DeleteKey(CONFIG_FRESHNESS_KEY);
            PlayerPrefs.DeleteKey(HEARTBEAT_ENABLED_KEY);
            PlayerPrefs.DeleteKey(HEARTBEAT_INTERVAL_KEY);
            PlayerPrefs.DeleteKey(HEARTBEAT_SAMPLING_ID_KEY);
            PlayerPrefs.DeleteKey(HEARTBEAT_BACKFILL_THRESHOLD_KEY);
            PlayerPrefs.DeleteKey(PERFORMANCE_FPS_REPORTING_ENABLED_KEY);
            PlayerPrefs.DeleteKey(PERFORMANCE_FPS_REPORTING_INTERVAL_KEY);
            PlayerPrefs.DeleteKey(CLIENT_METRICS_SAMPLING_EVENT_PERCENTAGE_KEY);
            PlayerPrefs.DeleteKey(CLIENT_METRICS_SAMPLING_DEVICE_PERCENTAGE_KEY);
        }
    }
}
