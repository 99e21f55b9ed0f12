/*
 * Holds one ad network's on/off flags read from a JSON object and answers age, gender and location
 * queries, with fixed defaults when a flag is absent. SPAdNetworkConfigManager creates one per
 * network entry.
 */
using System.Collections.Generic;
using Cymetec_SimpleJSON;

namespace Cymetec
{
    public class SPAdNetworkConfig {
        private string networkName;
        private Dictionary<string, bool> config;

        public SPAdNetworkConfig() {
            networkName = "Invalid";
            config = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Replaces all flags: clears the old map, then adds each key whose AsBool conversion does
        /// not throw; a null jsonClass makes reading Keys throw to the caller.
        /// </summary>
        public void Init(string networkName, JSONClass jsonClass) {
            config.Clear();
            this.networkName = networkName;
            bool value;

            foreach (string key in jsonClass.Keys) {
               try{
                   value = jsonClass[key].AsBool;
                   config.Add(key, value);
               }catch{
               }
            }
        }

        public string GetNetworkName() {
            return networkName;
        }

        public bool GetAgeTracking() {
            if (config.ContainsKey("age")) {
                return config["age"];
            }
            return false;
        }

        public bool GetGenderTracking() {
            if (config.ContainsKey("gender")) {
                return config["gender"];
            }
            return false;
        }

        /// <summary>
        /// Unlike age and gender, a missing location flag means enabled.
        /// </summary>
        public bool GetLocationTracking() {
            if (config.ContainsKey("location")) {
                return config["location"];
            }
            return true;
        }
    }
}
