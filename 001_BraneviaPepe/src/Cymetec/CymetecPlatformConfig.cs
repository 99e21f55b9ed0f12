/*
 * Holds the app's service keys and tokens as a Unity ScriptableObject asset, either serialized in
 * the asset or filled in by Init from a base64-encoded JSON key. Init decodes that key, copies
 * named JSON members into the private fields and keeps the encoded key itself; the read-only
 * properties and AttributionConfig then hand those values to callers. IsValid checks that the
 * required key and six tokens are present, and LoadFromResources finds the asset by name in a
 * Resources folder. Production mode is a separate flag that defaults to true and changes at run
 * time only through SetProductionMode.
 */
using System;
using System.Text;
using UnityEngine;
using Cymetec_SimpleJSON;


namespace Cymetec
{
    /// <summary>
    /// CymetecPlatformConfig (scriptable object)
    /// Controls what version of the SDK to use with your app.
    /// </summary>
    [Serializable]
    public class CymetecPlatformConfig : ScriptableObject
    {
        #region attributes

        /// <summary>
        /// Stores the still-encoded string passed to Init, not its decoded JSON; Init assigns it
        /// only after every production field above it was read without an exception.
        /// </summary>
        [SerializeField]
        private string _appKey;

        /// <summary>
        /// Init overwrites this and every other private string field below from a member of the
        /// decoded JSON, so values typed into the asset survive only if Init is never called or
        /// throws before reaching them.
        /// </summary>
        [SerializeField]
        private string _titanKey;

        [SerializeField]
        private string _facebookId;

        /// <summary>
        /// The iOS and Android token triples are the six values IsValid requires besides _titanKey;
        /// only the Android triple goes into AttributionConfig.
        /// </summary>
        [SerializeField]
        private string _adjustAppTokeniOS;

        [SerializeField]
        private string _adjustAppTokenAndroid;

        [SerializeField]
        private string _adjustSetPropsTokeniOS;

        [SerializeField]
        private string _adjustSetUserIdTokeniOS;

        [SerializeField]
        private string _adjustSetPropsTokenAndroid;

        [SerializeField]
        private string _adjustSetUserIdTokenAndroid;

        [SerializeField]
        private string _helpshiftApiKey;

        [SerializeField]
        private string _helpshiftDomain;

        [SerializeField]
        private string _helpshiftAppId;

        [SerializeField]
        private string _helpshiftiOSAppId;

        [SerializeField]
        private string _helpshiftAndroidAppId;

        [SerializeField]
        private string _leanplumAppId;

        [SerializeField]
        private string _leanplumProdKey;

        [SerializeField]
        private string _leanplumGcmSenderId;

        [SerializeField]
        private string _bugsnagProdiOSApiKey;

        [SerializeField]
        private string _bugsnagProdAndroidApiKey;

        /// <summary>
        /// Public and serialized but never assigned in this class, so its value comes from the
        /// asset or from other code.
        /// </summary>
        [SerializeField]
        public string nonMobileBundleId;

        /// <summary>
        /// Set to a fixed string by every Init call, replacing whatever the asset held.
        /// </summary>
        [SerializeField]
        public string spSdkVersion;

        /// <summary>
        /// Development-side counterparts of the Prod fields above; ProductionMode does not pick
        /// between them in this class.
        /// </summary>
        [SerializeField]
        private string _leanplumDevKey;

        [SerializeField]
        private string _bugsnagDeviOSApiKey;

        [SerializeField]
        private string _bugsnagDevAndroidApiKey;

        /// <summary>
        /// Once the asset is saved, its serialized value replaces this initializer; ProductionMode
        /// reports it.
        /// </summary>
        [SerializeField]
        private bool _productionMode = true;

        // Where the analytics, segment and SDK config services are: settings, so a run points
        // them at a server it can reach.
        [SerializeField]
        private string _analyticsEventsUri;

        [SerializeField]
        private string _analyticsRegistrarUri;

        [SerializeField]
        private string _segmentsUrl;

        [SerializeField]
        private string _sdkConfigUrl;
        #endregion

        /// <summary>
        /// These four return the serialized settings as stored; Init never touches them, so they
        /// hold only what the asset was given.
        /// </summary>
        public string AnalyticsEventsUri { get { return _analyticsEventsUri; } }
        public string AnalyticsRegistrarUri { get { return _analyticsRegistrarUri; } }
        public string SegmentsUrl { get { return _segmentsUrl; } }
        public string SdkConfigUrl { get { return _sdkConfigUrl; } }

        /// <summary>
        /// Decodes appConfigKey from base64 to UTF-8 text, parses it as JSON and copies named
        /// members into the fields. A key that is not valid base64 or JSON lands in the catch, and
        /// any field assigned before the failure keeps its new value.
        /// </summary>
        public void Init(string appConfigKey) {
            // hardcode the spsdk version for each update
            spSdkVersion = "2.14.2";

            try{
                // base64 decode the client key
                byte[] base64EncodedBytes = System.Convert.FromBase64String(appConfigKey);
                string configString = System.Text.Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);

                // If parsing yields null, the first indexer below throws and control goes to the
                // catch with no field changed except spSdkVersion.
                JSONNode json = JSON.Parse(configString);

                // load data from app config
                _titanKey = (string)json["TitanKey"];
                _facebookId = (string)json["FacebookId"];
                _adjustAppTokenAndroid = (string)json["AdjustAndroidAppToken"];
                _adjustSetPropsTokenAndroid = (string)json["AdjustAndroidSetPropsToken"];
                _adjustSetUserIdTokenAndroid = (string)json["AdjustAndroidSetUserIdToken"];
                _adjustAppTokeniOS = (string)json["AdjustIosAppToken"];
                _adjustSetPropsTokeniOS = (string)json["AdjustIosSetPropsToken"];
                _adjustSetUserIdTokeniOS = (string)json["AdjustIosSetUserIdToken"];
                _helpshiftApiKey = (string)json["HelpshiftApiKey"];
                _helpshiftDomain = (string)json["HelpshiftDomain"];
                _helpshiftAppId = (string)json["HelpshiftAppId"];
                _helpshiftiOSAppId = (string)json["HelpshiftiOSAppId"];
                _helpshiftAndroidAppId = (string)json["HelpshiftAndroidAppId"];
                _leanplumAppId = (string)json["LeanplumAppId"];
                _leanplumProdKey = (string)json["LeanplumProdKey"];
                _leanplumGcmSenderId = (string)json["LeanplumGcmSenderId"];
                _bugsnagProdiOSApiKey = (string)json["BugsnagProdiOSApiKey"];
                _bugsnagProdAndroidApiKey = (string)json["BugsnagProdAndroidApiKey"];
                // Assigned after the production fields, so AppKey becomes the new key only when
                // all of those reads succeeded.
                _appKey = appConfigKey;

                // Read after _appKey, so a failure here still leaves the new app key in place.
                _leanplumDevKey = (string)json["LeanplumDevKey"];
                _bugsnagDeviOSApiKey = (string)json["BugsnagDeviOSApiKey"];
                _bugsnagDevAndroidApiKey = (string)json["BugsnagDevAndroidApiKey"];
            }catch{
                // The catch swallows every exception, so callers learn of a bad key only from this
                // log line or from IsValid returning false later.
                SPLogger.LogError("Failed to parse the app key - please check that you've entered a valid app key into the Cymetec Configuration Window");
            }
        }

        #region public getters for properties

        public bool ProductionMode {
            get {
                return _productionMode;
            }
        }
        public string AppKey {
            get {
                return _appKey;
            }
        }
        public string TitanKey
        {
            get
            {
                return _titanKey;
            }
        }
        public string FacebookId {
            get {
                return _facebookId;
            }
        }
        public string HelpshiftApiKey {
            get {
                return _helpshiftApiKey;
            }
        }
        public string HelpshiftDomain {
            get {
                return _helpshiftDomain;
            }
        }
        public string HelpshiftAppId {
            get {
                return _helpshiftAppId;
            }
        }
        public string HelpshiftiOSAppId {
            get {
                return _helpshiftiOSAppId;
            }
        }
        public string HelpshiftAndroidAppId {
            get {
                return _helpshiftAndroidAppId;
            }
        }
        public string LeanplumAppId {
            get {
                return _leanplumAppId;
            }
        }
        public string LeanplumProdKey {
            get {
                return _leanplumProdKey;
            }
        }
        public string LeanplumGcmSenderId {
            get {
                return _leanplumGcmSenderId;
            }
        }
        public string BugsnagProdiOSApiKey {
            get {
                return _bugsnagProdiOSApiKey;
            }
        }
        public string BugsnagProdAndroidApiKey {
            get {
                return _bugsnagProdAndroidApiKey;
            }
        }
        public string LeanplumDevKey {
            get {
                return _leanplumDevKey;
            }
        }
        public string BugsnagDeviOSApiKey {
            get {
                return _bugsnagDeviOSApiKey;
            }
        }
        public string BugsnagDevAndroidApiKey {
            get {
                return _bugsnagDevAndroidApiKey;
            }
        }

        /// <summary>
        /// Builds a new Config object on every read, from the three Android tokens only.
        /// </summary>
        public AttributionWrapper.Config AttributionConfig {
            get {
                return new AttributionWrapper.Config(_adjustAppTokenAndroid, _adjustSetPropsTokenAndroid, _adjustSetUserIdTokenAndroid);
            }
        }

        public bool IsValid
        {
            get
            {
                // Checks only _titanKey and the six token fields, treating null and empty alike as
                // missing; every other field may be empty and still pass. The getter logs an error
                // each time it returns false.
                if (String.IsNullOrEmpty(_titanKey) ||
                    String.IsNullOrEmpty(_adjustAppTokeniOS) || String.IsNullOrEmpty(_adjustSetPropsTokeniOS) || String.IsNullOrEmpty(_adjustSetUserIdTokeniOS) ||
                    String.IsNullOrEmpty(_adjustAppTokenAndroid) || String.IsNullOrEmpty(_adjustSetPropsTokenAndroid) || String.IsNullOrEmpty(_adjustSetUserIdTokenAndroid))
                {
                    SPLogger.LogError("CymetecConfig invalid: a required key or token is missing");
                    return false;
                }
                return true;
            }
        }
        #endregion
        #region public methods

        /// <summary>
        /// Changes only the in-memory field; nothing here saves the asset.
        /// </summary>
        public void SetProductionMode(bool prodMode) {
            _productionMode = prodMode;
        }
        #endregion

        public override string ToString() {
            // Lists the production flag, TitanKey, FacebookId and the six token fields, one per
            // line, each ending with a newline.
            return string.Format("CymetecPlatformConfig:\nProductionMode={0}\nTitanKey={1}\nFacebookId={2}\n_adjustAppTokeniOS={3}\n" +
                                 "_adjustSetPropsTokeniOS={4}\n_adjustSetUserIdTokeniOS={5}\n_adjustAppTokenAndroid={6}\n_adjustSetPropsTokenAndroid={7}\n" +
                                 "_adjustSetUserIdTokenAndroid={8}\n",
                ProductionMode, TitanKey, FacebookId, _adjustAppTokeniOS, _adjustSetPropsTokeniOS, _adjustSetUserIdTokeniOS, _adjustAppTokenAndroid,
                _adjustSetPropsTokenAndroid, _adjustSetUserIdTokenAndroid);
        }

        /// <summary>
        /// Loads an asset named "CymetecPlatformConfig" from a Resources folder. Returns null if no
        /// such asset exists.
        /// </summary>
        public static CymetecPlatformConfig LoadFromResources() {
            return Resources.Load<CymetecPlatformConfig>("CymetecPlatformConfig");
        }
    }
}
