/*
 * Wraps the Adjust attribution SDK behind a lazily created singleton: Initialize checks a Config
 * of three tokens, stores it and starts Adjust in the production or sandbox environment that
 * matches the platform's production mode. SetTitanDeviceToken, SetUserId and SetAppVersion cache
 * values that constructBaseAdjustEvent later attaches as callback parameters, next to device
 * details read from NativeInfo. The device token and user id are also persisted in PlayerPrefs,
 * and an Adjust event is sent only when the new value differs from the persisted one. All three
 * setters do nothing in the editor or before a successful Initialize, so Initialize must run
 * first.
 */
namespace Cymetec
{
    using System.Collections.Generic;
    using com.adjust.sdk;
    using UnityEngine;

    public class AttributionWrapper
    {
        /// <summary>
        /// Names of the callback parameters attached by constructBaseAdjustEvent; they are static
        /// but not readonly, so reassigning one changes the key on every later event.
        /// </summary>
        private static string USER_ID_KEY = "user_id";
        private static string APP_VERSION_KEY = "app_version";
        private static string DEVICE_BRAND_KEY = "device_brand";
        private static string DEVICE_TOKEN_KEY = "device_token";
        private static string DEVICE_CARRIER_KEY = "device_carrier";
        private static string IMEI_KEY = "imei";
        private static string SERIAL_KEY = "serial";
        private static string DEVICE_MODEL_KEY = "device_model";
        private static string OS_KEY = "os";
        private static string PACKAGE_NAME_KEY = "package_name";
        private static string MAC_ADDRESS_KEY = "mac_address";
        private static string SANDBOX_KEY = "sandbox";

        #region config

        /// <summary>
        /// Holds the app token used to start Adjust and the two event tokens sent when the device
        /// token or user id changes.
        /// </summary>
        public class Config
        {
            public string adjustSetPropertiesToken;
            public string adjustSetUserIdToken;
            public string adjustAppToken;

            public Config(string adjustAppToken, string adjustSetPropertiesToken, string adjustSetUserIdToken)
            {
                this.adjustAppToken = adjustAppToken;
                this.adjustSetPropertiesToken = adjustSetPropertiesToken;
                this.adjustSetUserIdToken = adjustSetUserIdToken;
            }

            /// <summary>
            /// Only null is rejected; an empty token passes and reaches AdjustConfig or
            /// Adjust.trackEvent as is.
            /// </summary>
            public bool IsValid()
            {
                return (adjustAppToken != null) && (adjustSetPropertiesToken != null) && (adjustSetUserIdToken != null);
            }
        }

        #endregion config

        /// <summary>
        /// utility function to encode strings
        /// </summary>
        private string EncodeString(string unencodedStr)
        {
            // Null maps to an empty string, so the result is never null.
            if (unencodedStr == null)
            {
                return string.Empty;
            }

            try
            {
                // URL-escapes the value; if escaping throws, the raw value is returned so the
                // event still carries the parameter.
                return WWW.EscapeURL(unencodedStr);
            }
            catch (System.Exception)
            {
                return unencodedStr;
            }
        }

        private Dictionary<string, string> adjustEventParams;

        /// <summary>
        /// Generate the base AdjustEvent that has shared callback parameters of the given eventToken provided.
        /// https://github.com/adjust/unity_sdk/blob/master/doc/english/event_tracking.md
        /// </summary>
        private AdjustEvent constructBaseAdjustEvent(string eventToken)
        {
            // A fresh event is built on each call, so its parameters reflect the cached values at
            // send time. The sandbox flag is the inverse of ProductionMode, sent as "True" or
            // "False" by Convert.ToString.
            var ae = new AdjustEvent(eventToken);

            // send the sandbox value
            ae.addCallbackParameter(SANDBOX_KEY, System.Convert.ToString(!CymetecPlatform.Instance.SDKConfig.ProductionMode));

            // send OS, Device Brand and Device Model
            ae.addCallbackParameter(OS_KEY, NativeInfo.GetOSName(true));
            ae.addCallbackParameter(DEVICE_BRAND_KEY, NativeInfo.GetDeviceBrand(true));
            ae.addCallbackParameter(DEVICE_MODEL_KEY, NativeInfo.GetDeviceModel(true));

            // send the package name
            ae.addCallbackParameter(PACKAGE_NAME_KEY, NativeInfo.GetPackageName(true));

            // send the MAC Address
            ae.addCallbackParameter(MAC_ADDRESS_KEY, NativeInfo.GetMacAddress(true));

            // send the encoded app version if it was set, otherwise the native app version
            if (!string.IsNullOrEmpty(_appVersion))
                ae.addCallbackParameter(APP_VERSION_KEY, EncodeString(_appVersion));
            else
                ae.addCallbackParameter(APP_VERSION_KEY, NativeInfo.GetAppVersion(true));

            // send the user id if it exists
            if (!string.IsNullOrEmpty(_userId))
                ae.addCallbackParameter(USER_ID_KEY, EncodeString(_userId));

            // send the device token of it exists
            if (!string.IsNullOrEmpty(_deviceToken))
                ae.addCallbackParameter(DEVICE_TOKEN_KEY, EncodeString(_deviceToken));

            // send the Device Carrier name
            ae.addCallbackParameter(DEVICE_CARRIER_KEY, NativeInfo.GetDeviceCarrier(true));

            // send the IMEI only if it is available
            var imei = NativeInfo.GetIMEI(true);
            // Unlike carrier and serial, which are always added, the IMEI parameter is left off
            // when it is null or empty.
            if (!string.IsNullOrEmpty(imei))
                ae.addCallbackParameter(IMEI_KEY, imei);

            // Serial number of device
            ae.addCallbackParameter(SERIAL_KEY, NativeInfo.GetSerialNumber(true));

            return ae;
        }

        private static string PREFS_DEVICE_TOKEN = "CymetecPlatform.DeviceToken";
        private static string PREFS_USER_ID = "CymetecPlatform.UserID";

        /// <summary>
        /// Called only from Initialize after _config is assigned, so the null check returns early
        /// only if that order changes.
        /// </summary>
        void AdjustInternalInitialize()
        {
            if (_config == null)
            {
                return;
            }

            if (isInitialized)
            {
                SPLogger.LogWarning("Attribution Tracking already initialized (AdjustInternalInitialize)");
                return;
            }

            AdjustEnvironment env;
            // The environment mirrors the sandbox callback parameter: production mode gives
            // Production here and "False" there.
            if (CymetecPlatform.Instance.SDKConfig.ProductionMode)
            {
                env = com.adjust.sdk.AdjustEnvironment.Production;
            }
            else
            {
                env = com.adjust.sdk.AdjustEnvironment.Sandbox;
            }

            AdjustConfig config = new AdjustConfig(_config.adjustAppToken, env);
            // Restricts the SDK's own logging to errors.
            config.setLogLevel(AdjustLogLevel.Error);
            Adjust.start(config);

            // The flag is set only after Adjust.start returns, so if start throws, later tracking
            // calls are still refused.
            isInitialized = true;

            SPBenchmarker.Instance.MarkMilestone("AttributionWrapper.AdjustInternalInitialize - Adjust started");
        }

        /// <summary>
        /// Non-null only after Initialize was given a valid config; ProceedWithTracking relies on
        /// this.
        /// </summary>
        private Config _config = null;
        private bool isInitialized = false;

        #region singleton instance

        private static AttributionWrapper _instance;

        /// <summary>
        /// The constructor is public, so an instance created directly keeps its own config, cache
        /// and initialized flag apart from Instance.
        /// </summary>
        public AttributionWrapper()
        {
        }

        public static AttributionWrapper Instance
        {
            get
            {
                // The singleton is created on first access and reused after that.
                return _instance ?? (_instance = new AttributionWrapper());
            }
        }

        #endregion singleton instance

        /// <summary>
        /// Must call before calling other functions.
        /// </summary>
        public void Initialize(Config config)
        {
            SPBenchmarker.Instance.MarkMilestone("AttributionWrapper.Initialize");

            // A second call is ignored even when it passes a different config; the tokens cannot
            // be replaced once tracking has started.
            if (isInitialized)
            {
                SPLogger.LogWarning("Attribution already initialized - ignoring");
                return;
            }

            if (config == null)
            {
                SPLogger.LogError("Trying to initialize Attribution with a null config.");
                return;
            }
            if (!config.IsValid())
            {
                SPLogger.LogError("Trying to initialize Attribution with an invalid config.");
                return;
            }

            // _config must be set before AdjustInternalInitialize, which returns without starting
            // Adjust when it is null.
            _config = config;
            AdjustInternalInitialize();
        }


        /// <summary>
        /// An exposed accessor to the name of each AdjustLogLevel for dev UI purposes
        /// </summary>
        public string[] AdjustLogLevelStrings
        {
            // Names come back in the enum's declaration order.
            get { return System.Enum.GetNames(typeof(AdjustLogLevel)); }
        }

        private bool ProceedWithTracking
        {
            get
            {
                // The editor check comes first, so editor runs return false without logging the
                // warnings below.
                if (Application.isEditor)
                {
                    return false;
                }

                if (_config == null)
                {
                    SPLogger.LogWarning("Attribution _config is null");
                    return false;
                }
                if (!isInitialized)
                {
                    SPLogger.LogWarning("Attribution Tracking not initialized");
                    return false;
                }
                return true;
            }
        }

        #region callback parameter cache

        private string _appVersion;
        private string _userId;
        private string _deviceToken;

        #endregion callback parameter cache

        /// <summary>
        /// This is exposed so that Platform can set a default value that can be overridden by the consumer
        /// </summary>
        virtual public void SetTitanDeviceToken(string deviceToken)
        {
            // Because of this guard, a token set in the editor or before Initialize is dropped,
            // not cached for later events.
            if (!ProceedWithTracking)
                return;

            if (string.IsNullOrEmpty(deviceToken))
                return;

            // The cache is updated before the comparison, so the event sent below already carries
            // the new device token.
            _deviceToken = deviceToken;

            // Example: on first install the stored value is empty, so passing "abc" persists it
            // and sends the SetProperties event. On a later launch, "abc" again only refreshes the
            // cache, and no event is sent.
            var currDeviceToken = PlayerPrefs.GetString(PREFS_DEVICE_TOKEN, string.Empty);
            if (!currDeviceToken.Equals(deviceToken))
            {
                // save new token
                SPLogger.Log("AttributionWrapper.SetTitanDeviceToken - New install or updated Titan Device Token, persisting new value: " + deviceToken);
                PlayerPrefs.SetString(PREFS_DEVICE_TOKEN, deviceToken);
                PlayerPrefs.Save();

                // send adjust event (SetProperties)
                SPLogger.Log("AttributionWrapper.SetTitanDeviceToken - sending Adjust SetProps event with event token:" + _config.adjustSetPropertiesToken);
                Adjust.trackEvent(constructBaseAdjustEvent(_config.adjustSetPropertiesToken));
            }
        }

        /// <summary>
        /// This is exposed so that Open Features can set a default value that can be overridden by the consumer
        /// </summary>
        public void SetUserId(string userId)
        {
            if (!ProceedWithTracking)
                return;

            if (string.IsNullOrEmpty(userId))
                return;

            // Cached first so the SetUserId event built below includes the user_id parameter.
            _userId = userId;

            var currUserId = PlayerPrefs.GetString(PREFS_USER_ID, string.Empty);
            // Same rule as the device token: an event goes out only when the id differs from the
            // one in PlayerPrefs, so repeated calls with the same id send nothing.
            if (!currUserId.Equals(userId))
            {
                // save new user id
                SPLogger.Log("AttributionWrapper.SetUserId - New install or updated User Id, persisting new value: " + userId);
                PlayerPrefs.SetString(PREFS_USER_ID, userId);
                PlayerPrefs.Save();

                // send adjust event (SetUserId)
                SPLogger.Log("AttributionWrapper.SetUserId - sending Adjust SetUserId event with event token:" + _config.adjustSetUserIdToken);
                Adjust.trackEvent(constructBaseAdjustEvent(_config.adjustSetUserIdToken));
            }
        }

        public void SetAppVersion(string appVersion)
        {
            if (!ProceedWithTracking)
                return;

            // Nothing is persisted and no event is sent; the value appears only in later events. A
            // null or empty value makes those events fall back to the native app version.
            _appVersion = appVersion;
        }
    }
}
