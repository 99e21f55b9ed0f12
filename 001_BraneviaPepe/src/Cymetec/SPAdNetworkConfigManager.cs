/*
 * Builds a per-network table of SPAdNetworkConfig objects from the ads.networks object of a remote
 * config JSON, and keeps the whole JSON in PlayerPrefs so a later run can rebuild the table from
 * cache. The tracking getters look a network up by name and fall back to defaults for unknown
 * names: false for age and gender, true for location.
 */
using System.Text;
using UnityEngine;
using Cymetec_SimpleJSON;
using System.Collections.Generic;

namespace Cymetec
{
    public class SPAdNetworkConfigManager {
        private const string CACHED_JSON_CONFIG_KEY = "SP.AdNetworkConfigManager.Json";

        private Dictionary<string, SPAdNetworkConfig> networkConfigs = new Dictionary<string, SPAdNetworkConfig>();

        public Dictionary<string, SPAdNetworkConfig> NetworkConfigs {
            get { return networkConfigs; }
        }

        /// <summary>
        /// Clears the table first, and the catch clears it again after a partial fill, so any
        /// failure leaves it empty. The entire json string, not just the networks part, is cached,
        /// and only when ads.networks was found.
        /// </summary>
        public void InitFromJson(string json, bool cacheConfig = true) {
            networkConfigs.Clear();

            try {
                JSONNode root = JSON.Parse(json);
                if (root != null && root["ads"] != null && root["ads"]["networks"] != null)
                {
                    JSONNode ads = root["ads"];
                    // The cast throws if networks is not a JSON object, which the catch turns into
                    // an empty table.
                    JSONClass networksJson = (JSONClass)ads["networks"];
                    if (networksJson != null)
                    {
                        foreach (string key in networksJson.Keys)
                        {
                            SPAdNetworkConfig networkConfig = new SPAdNetworkConfig();
                            networkConfig.Init(key, networksJson[key].AsObject);
                            networkConfigs.Add(key, networkConfig);
                        }
                    }
                    
                    if (cacheConfig) {
                        //Cache latest results in PlayerPrefs
                        PlayerPrefs.SetString(CACHED_JSON_CONFIG_KEY, json);
                        PlayerPrefs.Save();
                    }
                }
            } catch {
                SPLogger.Log("Failed to parse ad network objects in Remote Config");
                networkConfigs.Clear();
            }
        }

        public void InitFromCache() {
            networkConfigs.Clear();
            if (PlayerPrefs.HasKey(CACHED_JSON_CONFIG_KEY)) {
                string cachedJson = PlayerPrefs.GetString(CACHED_JSON_CONFIG_KEY, string.Empty);
                // Passes false so re-reading the cache does not write it back; with no stored key
                // the table stays empty.
                InitFromJson(cachedJson, false);
            }
        }

        public void ClearCache() {
            PlayerPrefs.DeleteKey(CACHED_JSON_CONFIG_KEY);
        }

        public bool ContainsNetworkConfig(string networkName) {
            return networkConfigs.ContainsKey(networkName);
        }

        public bool GetAgeTracking(string networkName) {
            if (networkConfigs.ContainsKey(networkName)) {
                return networkConfigs[networkName].GetAgeTracking();
            }
            return false;
        }

        public bool GetGenderTracking(string networkName) {
            if (networkConfigs.ContainsKey(networkName)) {
                return networkConfigs[networkName].GetGenderTracking();
            }
            return false;
        }

        public bool GetLocationTracking(string networkName) {
            if (networkConfigs.ContainsKey(networkName)) {
                return networkConfigs[networkName].GetLocationTracking();
            }
            return true; //Default to true if not set to disabled
        }
    }
}
