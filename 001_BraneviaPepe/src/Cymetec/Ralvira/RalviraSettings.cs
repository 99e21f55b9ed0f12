/*
 * Ralvira project settings asset, loaded from Resources on first use and cached in a static field.
 * A serialized flag chooses between the local and the production API root, and the product name
 * falls back to the application's own when no override is set.
 */
using UnityEngine;

namespace Cymetec.Ralvira
{
    [CreateAssetMenu]
    public class RalviraSettings : ScriptableObject
    {
        public const string FacebookClientId = "YOUR_FACEBOOK_CLIENT_ID";
        public const string GoogleClientId = "YOUR_GOOGLE_CLIENT_ID";
        
        private static RalviraSettings _instance;
        public static RalviraSettings Instance
        {
            get
            {
                // Unity's == also treats a destroyed asset as null; if loading fails _instance
                // stays null, so every later access retries the load and logs the error again.
                if (_instance == null)
                {
                    // The asset must be named exactly "Ralvira Project Settings" and be in a
                    // Resources folder, or loading fails.
                    _instance = Resources.Load<RalviraSettings>("Ralvira Project Settings");
                    if (_instance == null)
                    {
                        Debug.LogError("Ralvira settings can't be loaded - an instance of the RalviraSettings asset should be in the build's Resources folder");
                    }
                }
                return _instance;
            }
        }

        private const string LocalApiRootUrl = "http://localhost:5000/";
        private const string ProductionApiRootUrl = "https://test-service.example/";

        /// <summary>
        /// When true, StarbaseUrl returns the local root instead of the production one.
        /// </summary>
        [SerializeField] private bool _useLocalhostServices;
        [SerializeField] private string _overrideProductName;
        [SerializeField]
        private string _starbaseProjectId = "<ENTER PROJECT ID FROM http://test-service.example>";
        
        public string StarbaseProjectId { get { return _starbaseProjectId; } }

        public string StarbaseUrl
        {
            get
            {
                // The url that the ralvira server is expecting.  This is NOT where to find the server page.
                return _useLocalhostServices ? LocalApiRootUrl : ProductionApiRootUrl;
            }
        }

        public string ProductName
        {
            get
            {
                // A null or empty override yields the product name from the Player settings.
                return string.IsNullOrEmpty(_overrideProductName) ? Application.productName : _overrideProductName;
            }
        }
        
    }
}
