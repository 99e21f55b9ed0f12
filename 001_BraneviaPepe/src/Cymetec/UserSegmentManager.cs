/*
 * Fetches the player's segment JSON from the configured segments URL at most once an hour and
 * keeps the latest non-empty result in PlayerPrefs. UpdateSegmentJson creates a temporary
 * GameObject holding an SPRemoteJsonLoader. Its callback, UpdateJson, stores the data and the
 * check time, raises OnSegmentJsonUpdated with the stored JSON, and then destroys that GameObject.
 */
using UnityEngine;
using System.Globalization;
using System;

namespace Cymetec
{
    public class UserSegmentManager
    {
        private static string URL_ROOT { get { return CymetecPlatform.Instance.SDKConfig.SegmentsUrl; } }
        private const string LAST_SEGMENT_CHECK = "SP.Segment.Check";
        private const string LAST_SEGMENT_DATA = "SP.Segment.Data";

        private GameObject remoteJsonLoaderObject;

        public event Action<string> OnSegmentJsonUpdated;

        public UserSegmentManager()
        {

        }
        
        public string SegmentJson
        {
            get
            {
                // Null when nothing has ever been stored.
                return PlayerPrefs.GetString(LAST_SEGMENT_DATA, null);
            }
        }

        public void UpdateSegmentJson(string userId, string apiKey)
        {
            if (string.IsNullOrEmpty(userId))
                return;

            if (ShouldRefresh())
            {
                // Builds root/userId/apiKey using invariant formatting.
                string url = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", URL_ROOT, userId, apiKey);

                remoteJsonLoaderObject = new GameObject();
                SPRemoteJsonLoader remoteJsonLoader = remoteJsonLoaderObject.AddComponent<SPRemoteJsonLoader>();
                remoteJsonLoader.LoadRemoteJson(url, UpdateJson);
            }
        }

        private bool ShouldRefresh()
        {
            if (PlayerPrefs.HasKey(LAST_SEGMENT_CHECK))
            {
                try
                {
                    DateTime lastDateTime = DateTime.Parse(PlayerPrefs.GetString(LAST_SEGMENT_CHECK), CultureInfo.InvariantCulture);

                    // Example: a check stored at 10:00 UTC makes a call at 10:30 return false and
                    // one at 11:01 return true; a stored time that cannot be parsed forces a
                    // refresh.
                    return lastDateTime < DateTime.UtcNow.AddHours(-1);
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
            // The check time is written on every response, so a failed or empty fetch also waits
            // an hour; a "[]" body leaves older stored data in place.
            if (isValid && string.Compare(jsonData, "[]") != 0)
            {
                PlayerPrefs.SetString(LAST_SEGMENT_DATA, jsonData);
                PlayerPrefs.SetString(LAST_SEGMENT_CHECK, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                PlayerPrefs.SetString(LAST_SEGMENT_CHECK, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            }

            if (OnSegmentJsonUpdated != null)
            {
                // Subscribers receive the stored JSON, which may come from an earlier fetch or be
                // null, not the raw response.
                OnSegmentJsonUpdated(SegmentJson);
            }

            GameObject.Destroy(remoteJsonLoaderObject);
            remoteJsonLoaderObject = null;
        }
    }
}
