/*
 * Fetches per-user segment JSON from a remote endpoint at most about once an hour and caches it in
 * PlayerPrefs. UpdateSegmentJson asks ShouldRefresh whether the stored check time is old enough,
 * then creates a temporary GameObject with an SPRemoteJsonLoader whose callback is UpdateJson.
 * UpdateJson stores the result and timestamp, raises OnSegmentJsonUpdated with the cached value,
 * and destroys the loader object kept in the shared field.
 */
namespace Cymetec
{
    using System;
    using System.Globalization;
    using UnityEngine;

    public class UserSegmentManager
    {
        private const string URL_ROOT = "https://segments.example/segments/user";
        private const string LAST_SEGMENT_CHECK = "SP.Segment.Check";
        private const string LAST_SEGMENT_DATA = "SP.Segment.Data";

        /// <summary>
        /// Assigned when a request starts; destroyed and cleared in UpdateJson.
        /// </summary>
        private GameObject remoteJsonLoaderObject = null;

        public string SegmentJson
        {
            // Null when nothing has been cached yet.
            get { return PlayerPrefs.GetString(LAST_SEGMENT_DATA, null); }
        }

        public event Action<string> OnSegmentJsonUpdated;

        public void UpdateSegmentJson(string userId, string apiKey)
        {
            // A null or empty user id sends no request and raises no event.
            if (string.IsNullOrEmpty(userId))
                return;

            if (ShouldRefresh())
            {
                string url = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", URL_ROOT, userId, apiKey);
                remoteJsonLoaderObject = new GameObject();
                SPRemoteJsonLoader remoteJsonLoader = remoteJsonLoaderObject.AddComponent<SPRemoteJsonLoader>();
                remoteJsonLoader.LoadRemoteJson(url, UpdateJson);
            }
        }

        private bool ShouldRefresh()
        {
            // A missing or unparsable timestamp forces a refresh; a check stored at 10:00 UTC
            // allows the next request only after 11:00 UTC.
            if (PlayerPrefs.HasKey(LAST_SEGMENT_CHECK))
            {
                try
                {
                    DateTime lastRunTime = DateTime.Parse(PlayerPrefs.GetString(LAST_SEGMENT_CHECK), CultureInfo.InvariantCulture);
                    return (lastRunTime < DateTime.UtcNow.AddHours(-1));
                }
                catch
                {
                    return true;
                }
            }
            return true;
        }

        private void UpdateJson(bool isValid, string jsonData)
        {
            // An invalid response or a literal "[]" keeps the previously cached data but still
            // stamps the check time, so the next request waits an hour either way.
            if (isValid && String.Compare(jsonData, "[]") != 0)
            {
                PlayerPrefs.SetString(LAST_SEGMENT_DATA, jsonData);
                PlayerPrefs.SetString(LAST_SEGMENT_CHECK, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                PlayerPrefs.SetString(LAST_SEGMENT_CHECK, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            }

            // Listeners get the cached value, which may be older data or null rather than
            // jsonData.
            if (OnSegmentJsonUpdated != null)
            {
                OnSegmentJsonUpdated(SegmentJson);
            }

            GameObject.Destroy(remoteJsonLoaderObject);
            remoteJsonLoaderObject = null;
        }
    }
}
