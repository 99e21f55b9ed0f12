/*
 * Keeps remotely set ad settings and, for each cap name, a use count and the time of the last use.
 * All three are kept as JSON strings in PlayerPrefs. The singleton is built on first access: it
 * loads the stored dictionaries and then clears the counts if the stored day is not today.
 * UpdateVariable records a use and writes it straight back, GetCount and GetLastUpdate read the
 * use data, and GetBool and GetInt read settings, falling back to the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace TelriLia.Settings
{
    /// <summary>
    /// Keeps the remote ad variables (toggles, caps, intervals) and how often each cap was used
    /// today, both in PlayerPrefs so they hold across launches. The counts start again each UTC day.
    /// </summary>
    public class AdVariableManager
    {
        private const string VariablesKey = "TelriLia.AdVariables";
        private const string CountsKey = "TelriLia.AdVariables.Counts";
        private const string LastUpdatesKey = "TelriLia.AdVariables.LastUpdates";
        private const string DayKey = "TelriLia.AdVariables.Day";

        private static AdVariableManager _instance;

        private Dictionary<string, object> _variables;
        private Dictionary<string, int> _counts;
        private Dictionary<string, DateTime> _lastUpdates;

        public static AdVariableManager Instance
        {
            get { return _instance ?? (_instance = new AdVariableManager()); }
        }

        private AdVariableManager()
        {
            _variables = Load<Dictionary<string, object>>(VariablesKey);
            _counts = Load<Dictionary<string, int>>(CountsKey);
            _lastUpdates = Load<Dictionary<string, DateTime>>(LastUpdatesKey);
            // This runs after the loads, so counts saved on an earlier day are wiped before any
            // caller can read them.
            TryResetCurrentVariables();
        }

        /// <summary>Takes the remote variables in place of the stored ones; null keeps them.</summary>
        public void PersistVariables(Dictionary<string, object> variables)
        {
            if (variables == null)
            {
                return;
            }
            // The copy keeps later changes to the caller's dictionary out of the stored variables.
            _variables = new Dictionary<string, object>(variables);
            PlayerPrefs.SetString(VariablesKey, JsonConvert.SerializeObject(_variables));
        }

        /// <summary>Starts the counts again once a new UTC day has begun.</summary>
        public void TryResetCurrentVariables()
        {
            // A fixed yyyy-MM-dd pattern in the invariant culture gives the same text on every
            // device, so comparing it with the stored day does not depend on locale.
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (PlayerPrefs.GetString(DayKey, string.Empty) != today)
            {
                // Only the counts start again. Last-update times and variables are kept, so
                // GetLastUpdate can still return a time from an earlier day. On a first run the
                // stored day is empty, so this branch runs once and writes today.
                _counts.Clear();
                PlayerPrefs.SetString(DayKey, today);
                Save();
            }
        }

        /// <summary>Counts one more use of the variable (an ad shown against its cap).</summary>
        public void UpdateVariable(string name)
        {
            int count;
            // For a new name TryGetValue leaves count at 0, so the first use stores 1.
            _counts.TryGetValue(name, out count);
            _counts[name] = count + 1;
            _lastUpdates[name] = DateTime.UtcNow;
            Save();
        }

        public void UpdateVariable(string prefix, Placement placement)
        {
            // A null placement falls back to Placement.NonePlacement. The key is the prefix joined
            // to the placement's Name; for example, prefix "cap_" and a placement named "x" give
            // the key "cap_x".
            UpdateVariable(prefix + (placement ?? Placement.NonePlacement).Name);
        }

        public int GetCount(string name)
        {
            int count;
            return _counts.TryGetValue(name, out count) ? count : 0;
        }

        public DateTime GetLastUpdate(string name)
        {
            DateTime last;
            return _lastUpdates.TryGetValue(name, out last) ? last : DateTime.MinValue;
        }

        public bool GetBool(string name, bool defaultValue)
        {
            object value;
            if (!_variables.TryGetValue(name, out value) || value == null)
            {
                return defaultValue;
            }
            bool result;
            return bool.TryParse(value.ToString(), out result) ? result : Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
        }

        public int GetInt(string name, int defaultValue)
        {
            object value;
            int result;
            // Only whole numbers within int range parse. A value such as 2.5 or "2.5", or a
            // missing or null value, gives the default.
            return _variables.TryGetValue(name, out value) && value != null
                && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        private void Save()
        {
            PlayerPrefs.SetString(CountsKey, JsonConvert.SerializeObject(_counts));
            PlayerPrefs.SetString(LastUpdatesKey, JsonConvert.SerializeObject(_lastUpdates));
        }

        private static T Load<T>(string key) where T : new()
        {
            string json = PlayerPrefs.GetString(key, string.Empty);
            try
            {
                // An empty key, stored JSON that reads as null, or malformed text caught below all
                // give an empty T, so the three dictionaries are never null.
                return string.IsNullOrEmpty(json) ? new T() : JsonConvert.DeserializeObject<T>(json) ?? new T();
            }
            catch (JsonException)
            {
                return new T();
            }
        }
    }
}
