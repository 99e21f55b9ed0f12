using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// The platform SDK's entry point: one GameObject that lives across scenes and holds the
    /// analytics service, the ads manager and the heartbeat and performance reporters, and
    /// forwards profile, event, notification and attribution calls to them.
    /// </summary>
    public class CymetecPlatform : MonoBehaviour
    {
        private static CymetecPlatform _instance;

        private HeartbeatManager _heartbeatManager;
        private PerformanceReportingManager _performanceReportingManager;
        private bool _readyForDeepLinks;

        /// <summary>Whether AnalyticsService reports the first start of an install.</summary>
        public static bool ShouldTrackInstall = true;

        /// <summary>Remote variables arrived from the experiment service.</summary>
        public event Action OnVariablesLoaded;

        /// <summary>A deep link to open, raised once the game said it is ready for them.</summary>
        public event Action<Uri> OnDeepLinkRequested;

        public static CymetecPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    var host = new GameObject("CymetecPlatform");
                    DontDestroyOnLoad(host);
                    host.AddComponent<CymetecPlatform>();
                }
                return _instance;
            }
        }

        public CymetecPlatformConfig SDKConfig { get; private set; }

        public BackgroundWork BackgroundWork { get; private set; }

        public TelriLia.AdsManager AdsManager { get; private set; }

        /// <summary>"none" when the device has no Google Play advertising id, as here.</summary>
        public string GooglePlayAdId { get; private set; }

        /// <summary>The Leanplum SDK is never started in this build, so it is not active.</summary>
        public bool IsLeanplumActive
        {
            get { return false; }
        }

        public string DeviceToken
        {
            get { return AnalyticsService.Instance != null ? AnalyticsService.Instance.DeviceToken : null; }
        }

        private void Awake()
        {
            _instance = this;
            GooglePlayAdId = "none";
            SDKConfig = CymetecPlatformConfig.LoadFromResources() ?? ScriptableObject.CreateInstance<CymetecPlatformConfig>();
            BackgroundWork = gameObject.AddComponent<BackgroundWork>();

            AnalyticsService.ApiKey = SDKConfig.TitanKey;
            AnalyticsService.BuildType = SDKConfig.ProductionMode ? AnalyticsBuildType.Production : AnalyticsBuildType.Debug;
            AnalyticsService.OnDeviceTokenReceived += OnDeviceTokenReceived;
            AnalyticsService.Instantiate(gameObject);

            _performanceReportingManager = gameObject.AddComponent<PerformanceReportingManager>();
            _performanceReportingManager.StartStartupTimer();
            _heartbeatManager = gameObject.AddComponent<HeartbeatManager>();
            var remoteConfig = GetComponent<SPRemoteConfig>();
            remoteConfig.LoadRemoteConfiguration(false, () =>
            {
                _heartbeatManager.Init(remoteConfig);
                _performanceReportingManager.Init(remoteConfig);
            });

            AttributionWrapper.Instance.Initialize(SDKConfig.AttributionConfig);
            AdsManager = TelriLia.AdsManager.Instance();
            NativeServices.Instance.NotifyCymetecPlatformReady();
        }

        private void OnDeviceTokenReceived(string deviceToken)
        {
            AttributionWrapper.Instance.SetTitanDeviceToken(deviceToken);
        }

        public void TrackAppOpen(Dictionary<string, object> extras = null)
        {
            AnalyticsService.Instance.TrackInstall();
            AnalyticsService.Instance.TrackAppOpen(string.Empty, extras);
        }

        public void StartupComplete()
        {
            _performanceReportingManager.StopStartupTimer();
        }

        public void TrackHeartbeat(Dictionary<string, object> extras)
        {
            AnalyticsService.Instance.TrackHeartbeat(extras);
        }

        /// <summary>
        /// A game event for analytics; toLeanplum also sends it to Leanplum, when that is active.
        /// </summary>
        public void TrackCustomEvent(string eventName, Dictionary<string, object> extras, bool toLeanplum = true)
        {
            AnalyticsService.Instance.TrackEvent(AnalyticsEventType.Custom, eventName, AnalyticsEventPriority.Low, extras);
        }

        public void SetProfileCustomProperty(string propertyName, object value, bool toLeanplum = true)
        {
            AnalyticsService.Instance.SetDeviceProperty(propertyName, value);
        }

        public void SetProfileUserId(string userId, bool toLeanplum = true)
        {
            AnalyticsService.Instance.TrackUserID(userId);
            AttributionWrapper.Instance.SetUserId(userId);
        }

        /// <summary>Values of remote variables come from Leanplum; without it each reads as its default.</summary>
        public T GetVariableValue<T>(string variableName)
        {
            return default(T);
        }

        /// <summary>Leaves a note that an error report would carry; written to the log here.</summary>
        public void LeaveErrorReportingBreadcrumb(string breadcrumb)
        {
            SPLogger.Log("Breadcrumb: " + breadcrumb);
        }

        /// <summary>
        /// From now on links that the OS opens the app with go to OnDeepLinkRequested; no OS hands
        /// any to this build.
        /// </summary>
        public void SetReadyForDeepLinks()
        {
            _readyForDeepLinks = true;
        }

        public void TryToApproveNotifications()
        {
            NativeServices.Instance.TryToApproveNotifications();
        }

        public void ScheduleLocalPushNotification(string message, int secondsUntilShown)
        {
            NativeServices.Instance.ScheduleLocalPushNotification(message, secondsUntilShown);
        }

        public void ClearLocalPushNotifications()
        {
            NativeServices.Instance.ClearLocalPushNotifications();
        }

        public void RequestAppReview()
        {
            NativeServices.Instance.RequestAppReview();
        }
    }
}
