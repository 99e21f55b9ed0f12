/*
 * Collects game and device analytics events into an in-memory batch, gets a device token from a
 * remote registrar, and posts msgpack-serialized batches over HTTPS. Instantiate attaches the
 * component and starts Init. Init builds the batch repository, obtains the token, reports standard
 * device properties and then flushes on a fixed period. Every Track method ends in TrackEvent,
 * which appends to the pending batch under a lock and flushes at a size threshold. Flush clones
 * and clears the batch, then persists and serializes the copy on a background worker. It posts the
 * copy on the main thread and deletes the persisted copy once the post succeeds or is abandoned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine.Networking;
using Cymetec.Platform.MessagePack;

namespace Cymetec
{
    /// <summary>
    /// Subclasses supply platform behaviour by overriding CreateBatchRepository,
    /// PopulateRegistrationProperties, TrackStandardProperties and GetUsedBytes, while the static
    /// Instance exposes the one component that Instantiate attaches.
    /// </summary>
    public class AnalyticsService : MonoBehaviour
    {
        /// <summary>
        /// Found or added in Awake; its flags and percentages decide whether frame-rate metrics are
        /// reported for this device and for each sampling window.
        /// </summary>
        private SPRemoteConfig _remoteConfig;

        #region Shared Data
        public static string ApiKey { get; set; }
        /// <summary>
        /// Besides being stamped on every batch and sent at registration, AnalyticsBuildDebug turns
        /// on parameter validation and argument checks that log, return early or throw; other build
        /// types skip those checks and send what they are given.
        /// </summary>
        public static AnalyticsBuildType BuildType { get; set; }
        /// <summary>
        /// Read once in Awake; when true, the strict-mode header is added to the shared header set
        /// and goes out on every later request.
        /// </summary>
        public static bool IsStrictMode { get; set; }

        /// <summary>
        /// Fires whenever the device token is updated.
        /// Do not store the device token! It can change!
        /// </summary>
        public static Action<string> OnDeviceTokenReceived;
        #endregion Shared Data

        #region Throttling
        private const float ThrottlePeriod = 90f;	//1.5 minutes
        /// <summary>
        /// Pause before each retry of a failed event POST in PostEventBuffer; the first attempt
        /// does not wait.
        /// </summary>
        private const float PostErrorWaitPeriod = 0.25f;
        /// <summary>
        /// TrackEvent calls Flush as soon as the pending batch reaches this many events, so under
        /// steady tracking a batch carries 30 events unless a periodic, pause or connectivity flush
        /// sends it sooner.
        /// </summary>
        internal const int MaxEventsInBatch = 30;
        /// <summary>
        /// How often to flush analytics events, in seconds
        /// </summary>
        public int flushPeriodSeconds = 120;
        #endregion

        #region Service Identification

        const string BaseEventsUri = ".event.collector.telemetry.example/event";
        const string BaseRegistrarUri = ".register.collector.telemetry.example/register";
        const string TitanAuthHeaderKey = "x-cymetec-titan-auth";
        const string TitanStrictModeKey = "X-Titan-Strict-Mode";

        /// <summary>
        /// Shared by the registration and event requests. Awake adds the auth header and, in strict
        /// mode, the strict-mode header, so any request made without an API key carries only the
        /// two msgpack content headers.
        /// </summary>
        private readonly Dictionary<string, string> _titanHeaders = new Dictionary<string, string>
        {
            { "Accept", "application/x-msgpack" },
            { "Content-Type", "application/x-msgpack" },
        };

        #endregion

        #region Persistent Data
        /// <summary>
        /// Every PlayerPrefs key for stored identity and cached device properties starts with this
        /// prefix; Uninstall deletes the keys it names one by one, not by prefix.
        /// </summary>
        protected const string PrefKeyPrefix = "Cymetec.Analytics.";
        private const string DeviceTokenPrefKey = PrefKeyPrefix + "DeviceToken";
        private const string ClientGeneratedIdPrefKey = PrefKeyPrefix + "ClientGeneratedId";
        const string InstallTrackedPrefKey = PrefKeyPrefix + "InstallTracked";
        #endregion

        #region Instance Data
        /// <summary>
        /// Null until a cached token is loaded or registration succeeds. While it is null, Flush
        /// and FlushOnMainThread send nothing and pause handling is skipped, so events simply
        /// collect in the pending batch.
        /// </summary>
        private string _deviceToken;
        /// <summary>
        /// Rises once per successful POST. _numEventsFlushed rises by the deduplicated size of each
        /// batch handed to persistence, whether or not that batch is later posted.
        /// </summary>
        private int _numBatchesPosted;
        private int _numEventsFlushed;
        private string _clientGeneratedId;
        /// <summary>
        /// Guards the pending event list between appends in TrackEvent and the clone-then-clear
        /// step in Flush and PrepareToSendPendingBatch.
        /// </summary>
        private readonly object _flushLock = new object();
        /// <summary>
        /// Starts false, so the first TrackAppOpen in this component's life reports a cold start
        /// and every later call reports a warm start.
        /// </summary>
        private bool _isWarmStart;	//Indicates if the App was already open or was killed
        /// <summary>
        /// Taken from the platform singleton in Awake. It runs persistence and serialization off
        /// the main thread and hands posting back through ExecuteInMainThread, because
        /// StartCoroutine has to be called on Unity's main thread.
        /// </summary>
        private BackgroundWork _backgroundWork;

        /// <summary>
        /// Shared by every event tracked without parameters, so nothing may add keys to an event's
        /// Parameters; TrackEvent removes time_override only from a dictionary it has just copied,
        /// never from this one.
        /// </summary>
        private static readonly Dictionary<string,object> EmptyDictionary = new Dictionary<string, object>();
        /// <summary>
        /// Event times are stored as milliseconds since this instant. DateTime subtraction compares
        /// ticks and ignores Kind, so subtracting it from a UTC time gives the Unix offset.
        /// </summary>
        private static readonly DateTime EpochStart = new DateTime(1970, 1, 1);
        /// <summary>
        /// ValidateEventParameter matches these by exact runtime type and accepts enums separately;
        /// any other value, such as a decimal, a list or a nested dictionary, fails validation in
        /// debug builds.
        /// </summary>
        private static readonly List<Type> SupportedEventParamTypes = new List<Type>()
        {
            typeof(bool),
            typeof(int),
            typeof(uint),
            typeof(short),
            typeof(ushort),
            typeof(long),
            typeof(ulong),
            typeof(string),
            typeof(float),
            typeof(double)
        };

        /// <summary>
        /// The single batch that events are appended to. The object lives as long as the component;
        /// its Events list is cleared after each clone, and the token, sequence and session are
        /// stamped on it just before cloning.
        /// </summary>
        private readonly EventBatch _pendingBatch = new EventBatch();
        /// <summary>
        /// A 32-hex-digit GUID made once per component instance and sent with every batch from that
        /// instance.
        /// </summary>
        private readonly string _analyticsSession = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Numbers batches within the session: the first flushed batch gets 1, the next 2, and so
        /// on. It advances when a batch is taken for sending, even if that post later fails.
        /// </summary>
        private int _batchSequence = 1;
        #endregion Instance Data

        #region Client Metric Reporting
        /// <summary>
        /// The value -1 means not yet computed; ShouldReportClientMetrics replaces it with a 0 to
        /// 100 value derived from the device token.
        /// </summary>
        private float _deviceSamplingBucket = -1;
        /// <summary>
        /// Reused for every metric window and cleared at the start of each sampled window; it holds
        /// one frame-rate sample per frame of the current window.
        /// </summary>
        private readonly List<float> _fpsSamples = new List<float>(2400);
        #endregion Client Metric Reporting

        /// <summary>
        /// AddComponent runs this before Instantiate starts Init. Without an API key it only logs,
        /// leaving the headers without auth and the pending event list as constructed. The remote
        /// config and background worker are set up in either case.
        /// </summary>
        protected virtual void Awake()
        {
            if (string.IsNullOrEmpty(ApiKey))
            {
                Debug.LogError("You have not specified an API key for analytics - the analytics system will not work until you do!");
            }
            else
            {
                _titanHeaders[TitanAuthHeaderKey] = ApiKey;
                if (IsStrictMode)
                {
                    _titanHeaders[TitanStrictModeKey] = "true";
                }
                // Gives TrackEvent a fresh list to append to, replaced under the same lock that
                // guards every other change to the list.
                lock (_flushLock)
                {
                    _pendingBatch.Events = new List<Event>();
                }
            }
            // Its flags are read by ShouldReportClientMetrics and ShouldTrackEvent, so the
            // component has to be in place before Init runs.
            _remoteConfig = GetComponent<SPRemoteConfig>() ?? gameObject.AddComponent<SPRemoteConfig>();
            _backgroundWork = CymetecPlatform.Instance.BackgroundWork;
        }

        /// <summary>
        /// IsFlushing covers only FlushPersistedBatches, from scheduling until the completion
        /// callback. IsPosting is set by each PostEventBuffer call and cleared at each of its
        /// exits, so when posts overlap it shows whichever post touched it last.
        /// </summary>
        public bool IsFlushing { get; private set; }
        public bool IsPosting { get; private set; }

        /// <summary>
        /// Init calls this before requesting the device token, and subclasses override it to pick
        /// their repository. BatchRepository is null until then, so nothing that persists a batch
        /// may run before Init.
        /// </summary>
        protected virtual void CreateBatchRepository()
        {
            BatchRepository = new DesktopEventBatchRepository();
        }

        public IEventBatchRepository BatchRepository { get; protected set; }
        /// <summary>
        /// Turns on the diagnostic logging throughout, including a line for every event in each
        /// flushed batch; it does not change what is sent.
        /// </summary>
        public bool IsVerbose { get; set; }
        /// <summary>
        /// Makes PostEventBuffer skip sending. Batches are still persisted, so a later
        /// FlushPersistedBatches sends them once this is cleared.
        /// </summary>
        public bool ForceOffline { get; set; }

        #region Persistence Methods

        /// <summary>
        /// Deletes stored identity, the install flag and the listed cached properties. A later
        /// instance therefore registers without a cached token, creates a new client id, can send
        /// the install again and re-sends those properties. The running instance keeps its
        /// in-memory token and pending events.
        /// </summary>
        public void Uninstall()
        {
            PlayerPrefs.DeleteKey(DeviceTokenPrefKey);
            PlayerPrefs.DeleteKey(ClientGeneratedIdPrefKey);
            PlayerPrefs.DeleteKey(InstallTrackedPrefKey);

            // Standard Properties
            PlayerPrefs.DeleteKey ("Cymetec.Analytics.sys.os_version");
            PlayerPrefs.DeleteKey ("Cymetec.Analytics.sys.app_version");
            PlayerPrefs.DeleteKey ("Cymetec.Analytics.sys.sdk_version");
            PlayerPrefs.DeleteKey ("Cymetec.Analytics.sys.locale");

            // CymetecPlatform Editor properties
            PlayerPrefs.DeleteKey("Cymetec.Editor.AdId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.VendorId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
            PlayerPrefs.DeleteKey("Cymetec.Editor.AndroidId");
        }
        #endregion
        /// <summary>
        /// Null until the cached PlayerPrefs value or a registration supplies it; Register can
        /// replace it, so read it fresh instead of keeping a copy.
        /// </summary>
        public string DeviceToken
        {
            get
            {
                return this._deviceToken;
            }
        }

        /// <summary>
        /// Decides once per instance whether this device reports frame-rate metrics. The first two
        /// hex characters of the token give 0 to 255, which is scaled to 0 to 100. A token starting
        /// "7f" gives 127 / 255 * 100, about 49.8, so it reports when the remote percentage is at
        /// least 49.8; one starting "00" reports whenever the feature is on.
        /// </summary>
        private bool ShouldReportClientMetrics()
        {
            if (!_remoteConfig.reportClientMetricsEnabled)
            {
                return false;
            }
            // Is this device in the sampling bucket?
            if (_deviceSamplingBucket < 0)
            {
                // Computed only on the first call and then kept, so the bucket stays fixed for the
                // instance. It needs a token that starts with two hex characters, or Substring or
                // Parse throws.
                _deviceSamplingBucket =
                    (int.Parse(_deviceToken.Substring(0, 2), NumberStyles.HexNumber) / 255.0f) * 100.0f;
            }
            return _deviceSamplingBucket <= _remoteConfig.clientMetricsSamplingDevicePercentage;
        }

        /// <summary>
        /// Startup sequence started by Instantiate. The repository is created before anything can
        /// persist, and the yield on GetDeviceToken holds the rest until registration ends. The
        /// property events tracked next can therefore go out in a batch that already carries the
        /// token. After that it never returns and flushes every flushPeriodSeconds, rereading the
        /// field on each pass.
        /// </summary>
        IEnumerator Init()
        {
            // Build type and session are stamped before any event is queued; Flush stamps the
            // session again on every batch.
            this._pendingBatch.BuildType = (int)BuildType;
            this._pendingBatch.Session = _analyticsSession;

            CreateBatchRepository ();

            yield return StartCoroutine(GetDeviceToken());
            if (this.IsVerbose)
            {
                Debug.Log("Got device token [" + this.DeviceToken + "]");
            }

            TrackStandardProperties();

            StartCoroutine(HandleConnectivityChanges());
            // Sends batches left in storage by earlier runs, by posts that failed transiently or
            // by posts skipped while offline.
            FlushPersistedBatches();

            // Checked only once per Init, so later changes to the remote sampling settings do not
            // start metric reporting.
            if (ShouldReportClientMetrics())
            {
                StartCoroutine(ReportClientMetrics());
            }

            // Runs for the component's life; Unity stops the coroutine only when the component or
            // its GameObject is disabled or destroyed.
            while (true)
            {
                yield return new WaitForSeconds(this.flushPeriodSeconds);
                Flush();
            }
        }

        /// <summary>
        /// Per-window sampling: only sys.client_metrics is recognised, and it is drawn against the
        /// remote event percentage on each call; any other name yields false.
        /// </summary>
        protected bool ShouldTrackEvent(string eventName)
        {
            switch (eventName)
            {
                case "sys.client_metrics":
                    return UnityEngine.Random.Range(1, 100) <=  _remoteConfig.clientMetricsSamplingEventPercentage;
            }

            return false;
        }

        /// <summary>
        /// Loops over 20 second windows measured by summing Time.deltaTime. An unsampled window
        /// waits out its 20 seconds; a sampled window records one frame rate per frame. At the end
        /// of a sampled window it computes min, max, mean and population standard deviation and
        /// tracks them with the scene name and time since the level loaded.
        /// </summary>
        IEnumerator ReportClientMetrics()
        {
            while (true)
            {
                float elapsed = 0.0f;

                if (!ShouldTrackEvent("sys.client_metrics"))
                {
                    while (elapsed < 20.0f)
                    {
                        elapsed += Time.deltaTime;
                        yield return null;
                    }
                    continue;
                }

                float minFps = float.MaxValue;
                float maxFps = 0.0f;
                float avgFps = 0.0f;

                _fpsSamples.Clear();
                while (elapsed < 20.0f)
                {
                    elapsed += Time.deltaTime;
                    // The frame rate comes from the last frame's duration: a 0.016 second frame
                    // gives 62.5 fps.
                    float thisFps = 1.0f / Time.deltaTime;
                    _fpsSamples.Add (thisFps);
                    if (thisFps < minFps)
                    {
                        minFps = thisFps;
                    }
                    if (thisFps > maxFps)
                    {
                        maxFps = thisFps;
                    }
                    avgFps += thisFps;
                    yield return null;
                }

                // Mean over the window: the summed rates divided by the sample count, so samples
                // of 50, 60 and 70 average 60.
                avgFps /= _fpsSamples.Count;

                // Compute standard deviation
                float sqrDiffSum = 0.0f;
                foreach (float sample in _fpsSamples)
                {
                    float diff = sample - avgFps;
                    diff *= diff; // Square it
                    sqrDiffSum += diff;
                }
                // Population standard deviation, dividing by the count rather than count minus
                // one: for 50, 60 and 70 the squared differences sum to 200, giving sqrt(200 / 3),
                // about 8.16.
                float standardDeviation = Mathf.Sqrt(sqrDiffSum / _fpsSamples.Count);

                string sceneName = SceneManager.GetActiveScene().name;

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"min_fps", minFps},
                    {"max_fps", maxFps},
                    {"avg_fps", avgFps},
                    {"standard_deviation", standardDeviation},
                    {"scene", sceneName},
                    {"time_in_scene", Time.timeSinceLevelLoad}
                };

                // Tracked as Low priority, while the standard system events all go in as High.
                TrackEvent (AnalyticsEventType.Game, "sys.client_metrics", AnalyticsEventPriority.Low, parameters);
                if (this.IsVerbose)
                {
                    // CV is the standard deviation as a percentage of the mean: 8.16 over 60 logs
                    // about 13.6%.
                    Debug.Log(
                        string.Format("FPS: Avg {0:n0}, Min {1:n0}, Max {2:n0}, StdDev {3:n1}, CV {4:n1}%",
                            avgFps, minFps, maxFps, standardDeviation, (standardDeviation/avgFps)*100.0f));
                }
            }
        }

        /// <summary>
        /// Not called anywhere in this class; the base version throws, so only subclasses that
        /// override it can report used bytes.
        /// </summary>
        protected virtual ulong GetUsedBytes()
        {
            throw new NotImplementedException("GetUsedBytes not implemented for this platform");
        }

        /// <summary>
        /// Sends device properties after registration as high-priority device property events.
        /// Values that rarely change are compared with a copy in PlayerPrefs and are sent, then
        /// stored, only when they differ, so an unchanged OS version costs no event. Processor
        /// count, frequency, memory sizes and push state are sent on every call.
        /// </summary>
        protected virtual void TrackStandardProperties()
        {
            string osVersion = NativeInfo.GetOSVersion(false);
            if (osVersion != PlayerPrefs.GetString("Cymetec.Analytics.sys.os_version"))
            {
                SetDeviceProperty("sys.os_version", osVersion);
                PlayerPrefs.SetString ("Cymetec.Analytics.sys.os_version", osVersion);
            }

            string appVersion = NativeInfo.GetAppVersion(false);
            if (appVersion != PlayerPrefs.GetString("Cymetec.Analytics.sys.app_version"))
            {
                SetDeviceProperty("sys.app_version", appVersion);
                PlayerPrefs.SetString ("Cymetec.Analytics.sys.app_version", appVersion);
            }

            string sdkVersion = SPSDKInfo.version;
            if (sdkVersion != PlayerPrefs.GetString("Cymetec.Analytics.sys.sdk_version"))
            {
                SetDeviceProperty("sys.sdk_version", sdkVersion);
                PlayerPrefs.SetString ("Cymetec.Analytics.sys.sdk_version", sdkVersion);
            }

            string locale = NativeInfo.GetLocale(false);
            if (locale != PlayerPrefs.GetString("Cymetec.Analytics.sys.locale"))
            {
                SetDeviceProperty("sys.locale", locale);
                PlayerPrefs.SetString ("Cymetec.Analytics.sys.locale", locale);
            }

            string gpu = SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName;
            if (gpu != PlayerPrefs.GetString("Cymetec.Analytics.sys.gpu_name"))
            {
                SetDeviceProperty("sys.gpu_name", gpu);
                PlayerPrefs.SetString("Cymetec.Analytics.sys.gpu_name", gpu);
            }

            // Root status
            bool? rootStatus = NativeInfo.IsRooted ();
            // Stores the nullable root check as 1 for rooted, 0 for not rooted and -1 for unknown
            // so it fits an int preference; the event itself carries the nullable value.
            int storedRootStatus = rootStatus.HasValue ? (rootStatus.Value ? 1 : 0) : -1;
            if (storedRootStatus != PlayerPrefs.GetInt("Cymetec.Analytics.sys.is_rooted"))
            {
                SetDeviceProperty("sys.is_rooted", rootStatus);
                PlayerPrefs.SetInt("Cymetec.Analytics.sys.is_rooted", storedRootStatus);
            }
            SetDeviceProperty("sys.processor_count", SystemInfo.processorCount);
            SetDeviceProperty("sys.processor_frequency_mhz", SystemInfo.processorFrequency);
            SetDeviceProperty("sys.system_memory", SystemInfo.systemMemorySize);
            SetDeviceProperty("sys.graphics_memory", SystemInfo.graphicsMemorySize);

            SetDeviceProperty("sys.push_enabled", NativeInfo.GetPushNotificationsEnabled()); // this can't be optimized at all since the user can enable it anytime via system settings

            var adsSdkVersion = CymetecPlatform.Instance.AdsManager.GetAdsSDKVersion();
            // A null ads SDK version is neither sent nor stored, so any previously stored value
            // stays as it is.
            if (adsSdkVersion != null && adsSdkVersion != PlayerPrefs.GetString("Cymetec.Analytics.sys.ads_sdk_version"))
            {
                SetDeviceProperty("sys.ads_sdk_version", adsSdkVersion);
                PlayerPrefs.SetString("Cymetec.Analytics.sys.ads_sdk_version", adsSdkVersion);
            }
        }

        /// <summary>
        /// Loaded lazily from the field, then from PlayerPrefs, then as a new 32-hex-digit GUID
        /// that is saved at once, so the id survives restarts until Uninstall deletes the key.
        /// </summary>
        private string ClientGeneratedId
        {
            get
            {
                if (this._clientGeneratedId != null)
                {
                    return this._clientGeneratedId;
                }
                if (PlayerPrefs.HasKey(ClientGeneratedIdPrefKey))
                {
                    this._clientGeneratedId = PlayerPrefs.GetString(ClientGeneratedIdPrefKey);
                }
                else
                {
                    this._clientGeneratedId = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(ClientGeneratedIdPrefKey, this._clientGeneratedId);
                }
                return this._clientGeneratedId;
            }
        }

        /// <summary>
        /// Subclasses override this to add platform-specific device properties.
        /// </summary>
        /// <returns>The to send in registration.</returns>
        /// <param name="registrationProperties">Registration properties.</param>
        protected virtual IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
        {
            // The base adds nothing. Overrides run after the defaults are built, so they can add
            // keys or replace defaults such as sys.platform and sys.store before serialization.
            yield break;
        }

        /// <summary>
        /// Built fresh for each registration so the values reflect the current device. sys.build
        /// holds the BuildType enum value, while batches carry it as an int.
        /// </summary>
        private Dictionary<string, object> BuildDefaultRegistrationProperties()
        {
            return new Dictionary<string, object>
            {
                {"sys.platform", "other"},
                {"sys.store", "other"},
                {"sys.client_generated_id", this.ClientGeneratedId},
                {"sys.sdk_version", SPSDKInfo.version},
                {"sys.bundle", NativeInfo.GetPackageName(false)},
                {"sys.app_version", NativeInfo.GetAppVersion(false)},
                {"sys.os_version", NativeInfo.GetOSVersion(false)},
                {"sys.model", SystemInfo.deviceModel},
                {"sys.locale", NativeInfo.GetLocale(false)},
                {"sys.build", BuildType},
                {"sys.carrier", NativeInfo.GetDeviceCarrier(false)}
            };
        }

        /// <summary>
        /// With a cached token the callback fires at once, and Register runs only to refresh the
        /// server's properties. Because the token is already set, Register stops after at most one
        /// attempt. Without a cached token, Register keeps trying and fires the callback itself on
        /// success.
        /// </summary>
        private IEnumerator GetDeviceToken()
        {
            if (PlayerPrefs.HasKey(DeviceTokenPrefKey))
            {
                this._deviceToken = PlayerPrefs.GetString(DeviceTokenPrefKey);
                if (OnDeviceTokenReceived != null)
                {
                    OnDeviceTokenReceived(this._deviceToken);
                }
                // Send registration properties to the collector with the cached
                // device token in case they changed since last time.
                yield return StartCoroutine(Register(false));
            }
            else
            {
                yield return StartCoroutine(Register(true));
            }
        }

        /// <summary>
        /// Serializes the properties once and repeats the request until a token is held. An offline
        /// pass waits 5 seconds and then the 1 second post-attempt wait. A 401 or 400 ends the
        /// loop, leaving the token null if none was cached. Other errors log the server's msgpack
        /// error message when it parses, then retry after 1 second.
        /// </summary>
        private IEnumerator Register(bool withDeviceTokenCallback)
        {
            Dictionary<string, object> registrationProperties = BuildDefaultRegistrationProperties();
            yield return StartCoroutine(PopulateRegistrationProperties(registrationProperties));

            if (IsVerbose)
            {
                var sb = "Registering with:\n";
                foreach (var propEntry in registrationProperties)
                {
                    sb += propEntry.Key + "=" + propEntry.Value + "\n";
                }
                Debug.Log(sb);
            }

            byte[] serializedRegistrationProps = MsgPackSerializer.SerializeObject(registrationProperties);

            // Request the device token from the registrar
            bool shouldContinue = true;
            while (shouldContinue)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return new WaitForSeconds(5.0f);
                }
                else
                {
                    // The API key prefixes the registrar host. The empty form body is replaced by
                    // the raw upload handler set next, so the request sends the serialized msgpack
                    // bytes.
                    using (var registerWWWRequest = UnityWebRequest.Post ("https://" + ApiKey + BaseRegistrarUri, new WWWForm ())) {
                        UploadHandlerRaw handler = new UploadHandlerRaw (serializedRegistrationProps);
                        registerWWWRequest.uploadHandler = handler;

                        foreach (var header in _titanHeaders) {
                            registerWWWRequest.SetRequestHeader(header.Key, header.Value);
                        }

                        yield return registerWWWRequest.SendWebRequest ();

                        // A transport failure or any HTTP error status counts as an error; only
                        // 401 and 400 are treated as final.
                        var isError = registerWWWRequest.isNetworkError || registerWWWRequest.isHttpError;
                        if (isError) {
                            if (registerWWWRequest.responseCode == 401) {
                                Debug.LogError ("Invalid API key - please configure your game with your Cymetec Analytics API key");
                                shouldContinue = false;
                            } else if (registerWWWRequest.responseCode == 400) {
                                Debug.LogError ("Got BAD_REQUEST from server for device token :" + registerWWWRequest.error);
                                shouldContinue = false;
                            } else {
                                Debug.LogWarning ("Error requesting device token: [" + registerWWWRequest.error + "]");

                                try {
                                    Response parsedResponse = MsgPackSerializer.Deserialize<Response> (registerWWWRequest.downloadHandler.data);
                                    Debug.LogWarning ("Response from server: " + parsedResponse.ErrorMessage);
                                } catch (Exception) {
                                    Debug.Log ("Response from server wasn't parseable as msgpack: [" + registerWWWRequest.downloadHandler.text + "]");
                                }
                            }
                        } else {
                            // The body is read as a msgpack RegisterResponse. The token is saved
                            // to PlayerPrefs at once, so later runs take the cached path in
                            // GetDeviceToken.
                            RegisterResponse registerResponse = MsgPackSerializer.Deserialize<RegisterResponse> (registerWWWRequest.downloadHandler.data);
                            this._deviceToken = registerResponse.DeviceToken;
                            PlayerPrefs.SetString(DeviceTokenPrefKey, this._deviceToken);
                            // On the cached path GetDeviceToken has already fired the callback, so
                            // it fires here only for a first registration.
                            if (OnDeviceTokenReceived != null && withDeviceTokenCallback)
                            {
                                OnDeviceTokenReceived(this._deviceToken);
                            }

                            // We have a device token now - flush the pending event batch.
                            Flush();
                        }
                    }
                }
                // Reached after every pass, including offline waits and final errors; the loop
                // ends as soon as any token is held.
                if (this._deviceToken == null)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                else
                {
                    shouldContinue = false;
                }
            }
        }

        private void OnApplicationPause(bool isPaused)
        {
            HandleApplicationPaused (isPaused);
        }

        /// <summary>
        /// Pausing sends the pending batch, which persists it before posting; resuming posts
        /// whatever is still persisted. Before a token exists both are skipped, and the events stay
        /// queued for the Flush that Register makes on success.
        /// </summary>
        public void HandleApplicationPaused(bool isPaused) {
            if (this._deviceToken != null)
            {
                if (isPaused)
                {
                    Flush();
                }
                else
                {
                    FlushPersistedBatches();
                }
            }
        }

        #region Device Info
        /// <summary>
        /// Each Track and Remove pair below sends or unregisters one device property through
        /// SetDeviceProperty or ClearDeviceProperty. Values are sent as given, except that TrackAge
        /// sends the age as a string.
        /// </summary>
        public void TrackLat(string lat)
        {
            this.SetDeviceProperty("sys.lat", lat);
        }
        public void RemoveLat()
        {
            this.ClearDeviceProperty("sys.lat");
        }

        public void TrackLng(string lng)
        {
            this.SetDeviceProperty("sys.lng", lng);
        }
        public void RemoveLng()
        {
            this.ClearDeviceProperty("sys.lng");
        }

        public void TrackAge(int age)
        {
            this.SetDeviceProperty("sys.age", age.ToString());
        }
        public void RemoveAge()
        {
            this.ClearDeviceProperty("sys.age");
        }

        public void TrackGender(string gender)
        {
            this.SetDeviceProperty("sys.gender", gender);
        }
        public void RemoveGender()
        {
            this.ClearDeviceProperty("sys.gender");
        }

        public void TrackUserID(string userId)
        {
            this.SetDeviceProperty("sys.user_id", userId);
        }
        public void RemoveUserID()
        {
            this.ClearDeviceProperty("sys.user_id");
        }
        public void TrackFacebookID(string facebookId)
        {
            this.SetDeviceProperty("sys.facebook_id", facebookId);
        }
        public void RemoveFacebookID()
        {
            this.ClearDeviceProperty("sys.facebook_id");
        }
        public void TrackStore(string store)
        {
            this.SetDeviceProperty("sys.store", store);
        }
        public void RemoveStore()
        {
            this.ClearDeviceProperty("sys.store");
        }

        public void TrackPushToken(string token)
        {
            SetDeviceProperty("sys.push_token", token);
        }
        public void RemovePushToken()
        {
            ClearDeviceProperty("sys.push_token");
        }

        /// <summary>
        /// The property name serves as both the event name and the single parameter key, and
        /// TrackEvent lowercases both; in debug builds a value of an unsupported type throws.
        /// </summary>
        public void SetDeviceProperty(string propName, object propValue)
        {
            TrackEvent(AnalyticsEventType.DeviceProperty, propName, AnalyticsEventPriority.High, new Dictionary<string, object>()
            {
                {propName, propValue}
            });
        }
        /// <summary>
        /// Sends an unregister event with no parameters, so the event carries the shared empty
        /// dictionary.
        /// </summary>
        public void ClearDeviceProperty(string propName)
        {
            TrackEvent(AnalyticsEventType.UnregisterDeviceProperty, propName, AnalyticsEventPriority.High);
        }
        public void ClearDeviceProperties()
        {
            TrackEvent(AnalyticsEventType.ClearDeviceProperties, string.Empty, AnalyticsEventPriority.High);
        }

        #endregion

        #region AB Test

        /// <summary>
        /// Sent as a high-priority ABTest event under the fixed name sys.ab_test, with the test and
        /// variant as its two parameters.
        /// </summary>
        public void AssignABTest(string test, string variant)
        {
            var parameters = new Dictionary<string, object>()
            {
                { "test_name", test },
                { "variant", variant }
            };

            TrackEvent(AnalyticsEventType.ABTest, "sys.ab_test", AnalyticsEventPriority.High, parameters);
        }

        #endregion AB Test

        #region Standard Events

        /// <summary>
        /// Runs at most once until Uninstall clears the flag. The flag is set to 1 whether or not
        /// CymetecPlatform.ShouldTrackInstall allowed the event, so a suppressed install is not
        /// sent on a later call.
        /// </summary>
        public void TrackInstall(Dictionary<string, object> parameters = null)
        {
            int install = PlayerPrefs.GetInt(InstallTrackedPrefKey, 0);
            if (install == 0)
            {
                if (CymetecPlatform.ShouldTrackInstall)
                {
                    SPLogger.Log("CymetecPlatform - Tracked install");
                    this.TrackSystemEvent("sys.install", parameters);
                }
                else
                {
                    SPLogger.LogWarning("CymetecPlatform - Did not track install");
                }

                PlayerPrefs.SetInt(InstallTrackedPrefKey, 1);
            }
        }

        /// <summary>
        /// Null passes; otherwise the runtime type must be listed in SupportedEventParamTypes or be
        /// an enum. For example, 3 and "x" pass, while 3m or a nested dictionary fails.
        /// </summary>
        bool ValidateEventParameter(object p)
        {
            var valid = true;

            if (p != null)
            {
                var type = p.GetType();

                if ((SupportedEventParamTypes.IndexOf(type) < 0) && !(p is Enum))
                {
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns false at the first unsupported value; keys are not checked here.
        /// </summary>
        bool ValidateExtrasDictionary(Dictionary<string, object> dict)
        {
            // It's fine to pass null parameters, they'll be updated to an empty dict internally
            if (dict == null)
            {
                return true;
            }

            foreach (KeyValuePair<string, object> pair in dict)
            {
                if (!ValidateEventParameter(pair.Value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds level and is_warm_start to the caller's own dictionary, so the caller sees those
        /// keys afterwards, and Dictionary.Add throws if either key is already present. The flag
        /// turns true after the first call, so every later open is reported as warm.
        /// </summary>
        public void TrackAppOpen(string level, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("level", level);
            parameters.Add("is_warm_start", _isWarmStart);

            this.TrackSystemEvent("sys.app_open", parameters);
			_isWarmStart = true;	//mark it as warm start from now on
        }

        /// <summary>
        /// Same as the string overload, except that the level is sent as an int.
        /// </summary>
        public void TrackAppOpen(int level, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("level", level);
            parameters.Add("is_warm_start", _isWarmStart);

            TrackSystemEvent("sys.app_open", parameters);
            _isWarmStart = true;	//mark it as warm start from now on
        }

        /// <summary>
        /// Tracks the first time experience flow at each step.
        /// </summary>
        /// <param name="step">Step. 0 based. Call it with 0 when it's initialized</param>
        /// <param name="complete">If set to <c>true</c> FTE has been completed up to this step.</param>
        /// <param name="skipped">If set to <c>true</c> the user skipped to this step.</param>
        /// <param name="parameters">Parameters. null by default.</param>
        public void TrackFirstTimeExperienceFlow(int step, bool complete, bool skipped, int duration, Dictionary<string, object> parameters = null)
        {
            // The caller's dictionary gains step, fte_complete, skip and duration; a dictionary
            // that already holds any of these keys makes Add throw.
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("step", step);
            parameters.Add("fte_complete", complete);
            parameters.Add("skip", skipped);
            parameters.Add("duration", duration);
            TrackSystemEvent("sys.fte_flow", parameters);
        }

        /// <summary>
        /// Adds eleven fields with Add, including both amounts as ints, so a caller dictionary
        /// already using any of these keys throws. Like every standard event, it is sent as a
        /// high-priority Game event.
        /// </summary>
        public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyName, string special, string specialId, string storeSku, string gameSku, string paymentId, string context, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("context", context);
            parameters.Add("payment_id", paymentId);
            parameters.Add("success", success);
            parameters.Add("error", error);
            parameters.Add("amount_local", amountLocal);
            parameters.Add("amount_us", amountUs);
            parameters.Add("local_currency_type", localCurrencyName);
            parameters.Add("special", special);
            parameters.Add("special_id", specialId);
            parameters.Add("store_sku", storeSku);
            parameters.Add("game_sku", gameSku);
            this.TrackSystemEvent("sys.payment", parameters);
        }

        /// <summary>
        /// previous_level and level are sent as given; nothing checks that they differ.
        /// </summary>
        public void TrackLevelUp(string previousLevel, string level, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("previous_level", previousLevel);
            parameters.Add("level", level);
            this.TrackSystemEvent("sys.level_up", parameters);
        }

        /// <summary>
        /// Only debug builds reject a missing email or type by logging and returning; other builds
        /// send whatever they receive. A null error is sent as "0".
        /// </summary>
        public void TrackRegistration(string email, string type, string error, bool isNew, Dictionary<string, object> parameters = null)
        {
            if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
            {
                if (string.IsNullOrEmpty(email))
                {
                    Debug.LogError("Error tracking registration. No email specified: " + email);
                    return;
                }
                if (string.IsNullOrEmpty(type))
                {
                    Debug.LogError("Error tracking registration. No type specified: " + email);
                    return;
                }
            }

            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("email", email);
            parameters.Add("registration_type", type);
            parameters.Add("error", error ?? "0");
            parameters.Add("is_new", isNew);
            this.TrackSystemEvent("sys.registration", parameters);
        }

        public void TrackViral(string type, Dictionary<string, object> parameters = null)
        {
            if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
            {
                if (string.IsNullOrEmpty(type))
                {
                    Debug.LogError("Error tracking viral. No type specified.");
                    return;
                }
            }

            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("viral_type", type);
            this.TrackSystemEvent("sys.viral", parameters);
        }

        /// <summary>
        /// The three values go out unchanged; unlike TrackOsDialogueInteraction, they are not
        /// lowercased.
        /// </summary>
        public void TrackPromo(string action, string type, string promoId, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("promo_id", promoId);
            parameters.Add("action", action);
            parameters.Add("type", type);
            this.TrackSystemEvent("sys.promo", parameters);
        }

        /// <summary>
        /// Debug builds require an achievement id; the name and system may be null in any build.
        /// </summary>
        public void TrackAchievement(string achievementId, string achievementName, string achievementSystem, Dictionary<string, object> parameters = null)
        {
            if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
            {
                if (string.IsNullOrEmpty(achievementId))
                {
                    Debug.LogError("Error tracking achievement. No achievementId specified.");
                    return;
                }
            }

            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("achievement_id", achievementId);
            parameters.Add("achievement_name", achievementName);
            parameters.Add("achievement_system", achievementSystem);
            this.TrackSystemEvent("sys.achievement", parameters);
        }

        /// <summary>
        /// Tracks the connection from one system to another.
        /// </summary>
        /// <param name="connection">Connection.</param>
        /// <param name="firstName">First name.</param>
        /// <param name="lastName">Last name.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="birthYear">Birth year.</param>
        /// <param name="birthMonth">Birth month.</param>
        /// <param name="birthDay">Birth day.</param>
        /// <param name="id">Identifier.</param>
        /// <param name="email">Email.</param>
        /// <param name="parameters">Parameters.</param>
        public void TrackConnect(
            string connection,
            string firstName,
            string lastName,
            Gender gender,
            int birthYear,
            int birthMonth,
            int birthDay,
            string id,
            string email,
            Dictionary<string, object> parameters = null
        )
        {
            if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
            {
                if (string.IsNullOrEmpty(connection))
                {
                    Debug.LogError("Error tracking connect. No connection specified.");
                    return;
                }
            }

            // Only the month is zero-padded: 1990, 3, 17 becomes "1990-03-17" and 1990, 11, 17
            // becomes "1990-11-17"; the day is written as given.
            var birthday = (birthMonth < 10) ? birthYear + "-0" + birthMonth + "-" + birthDay : birthYear + "-" + birthMonth + "-" + birthDay;
            string genderFormatted;
            // Any Gender value other than the three named ones maps to "U".
            switch (gender)
            {
                case Gender.Other:
                    genderFormatted = "O";
                    break;
                case Gender.Male:
                    genderFormatted = "M";
                    break;
                case Gender.Female:
                    genderFormatted = "F";
                    break;
                default:
                    genderFormatted = "U";
                    break;
            }

            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("connection", connection);
            parameters.Add("first_name", firstName);
            parameters.Add("last_name", lastName);
            parameters.Add("birthday", birthday);
            parameters.Add("gender", genderFormatted);
            parameters.Add("id", id);
            parameters.Add("email", email);

            this.TrackSystemEvent("sys.connect", parameters);
        }

        /// <summary>
        /// Unlike the other standard events, this one writes with the indexer, so caller keys with
        /// the same names are overwritten instead of throwing. Debug builds reject a null
        /// transaction id, a null item id or a zero quantity.
        /// </summary>
        public void TrackGameTransaction(string transactionType, string transactionDescription, string transactionId, string itemId, int quantity, Dictionary<string, object> parameters = null)
        {
            if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
            {
                if (transactionId == null || itemId == null || quantity == 0)
                {
                    Debug.LogError("TrackGameTransaction requires transactionId, itemId, and quantity to be non-null or non-zero");
                    return;
                }
            }

            parameters = parameters ?? new Dictionary<string, object>();
            parameters["transaction_type"] = transactionType;
            parameters["memo"] = transactionDescription;
            parameters["titan_transaction_id"] = transactionId;
            parameters["item_id"] = itemId;
            parameters["quantity"] = quantity;

            this.TrackSystemEvent("sys.game_transaction", parameters);

        }
        #endregion
        #region OS Dialogue Events

        /// <summary>
        /// A null dictionary is fine here; TrackEvent substitutes the shared empty one.
        /// </summary>
        public void TrackHeartbeat(Dictionary<string, object> parameters = null)
        {
            this.TrackSystemEvent("sys.heartbeat", parameters);
        }
        /// <summary>
        /// Lowercases the three values themselves, because TrackEvent lowercases only the event
        /// name and parameter keys; null values are passed through as null.
        /// </summary>
        public void TrackOsDialogueInteraction(string dialogueType, string dialogueEvent, string context, Dictionary<string, object> parameters = null)
        {
            if (dialogueType != null)
            {
                dialogueType = dialogueType.ToLowerInvariant();
            }
            if (dialogueEvent != null)
            {
                dialogueEvent = dialogueEvent.ToLowerInvariant();
            }
            if (context != null)
            {
                context = context.ToLowerInvariant();
            }
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("dialogue_type", dialogueType);
            parameters.Add("dialogue_event", dialogueEvent);
            parameters.Add("dialogue_context", context);
            this.TrackSystemEvent("sys.os_dialogue", parameters);
        }
        #endregion OS Dialogue Events

        #region Error Events

        public void TrackErrorNotification(string errorType, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("type", errorType);
            this.TrackSystemEvent("sys.error_notification", parameters);
        }

        #endregion Error Events

        #region Startup Timing

        public void TrackStartupTimingEvent(string phaseCompleted, float phaseTime, float totalTime, bool firstOpen, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("phase_completed", phaseCompleted);
            parameters.Add("phase_time", phaseTime);
            parameters.Add("total_time", totalTime);
            parameters.Add("first_open", firstOpen);
            this.TrackSystemEvent("sys.startup_timing", parameters);
        }

        #endregion Startup Timing

        #region Install Time

        public void TrackInstallTime(float installTime, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("duration", installTime);
            this.TrackSystemEvent("sys.install_time", parameters);
        }

        #endregion Install Time

        #region Push Events
        /// <summary>
        /// Records the token as a one-off event; TrackPushToken above stores it as a device
        /// property instead.
        /// </summary>
        public void TrackPushTokenReceived(string token, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("push_token", token);
            this.TrackSystemEvent("sys.push_token_received", parameters);
        }

        public void TrackNotificationOpen(string notificationType, string notificationPayload, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("notification_type", notificationType);
            parameters.Add("notification_payload", notificationPayload);
            this.TrackSystemEvent("sys.notification", parameters);
        }

        public void TrackPushMessageReceived(string messageId, string campaignId, string subcampaignId, string metadata, Dictionary<string, object> parameters = null)
        {
            TrackPushMessage(messageId, campaignId, subcampaignId, metadata, false, parameters);
        }

        public void TrackPushMessageClicked(string messageId, string campaignId, string subcampaignId, string metadata, Dictionary<string, object> parameters = null)
        {
            TrackPushMessage(messageId, campaignId, subcampaignId, metadata, true, parameters);
        }

        /// <summary>
        /// A missing message id drops the event in every build, and only debug builds log it. The
        /// clicked flag chooses between the clicked and received event names, which carry the same
        /// parameters.
        /// </summary>
        public void TrackPushMessage(string messageId, string campaignId, string subcampaignId, string metadata, bool clicked = false, Dictionary<string, object> parameters = null)
        {
            if (string.IsNullOrEmpty(messageId))
            {
                if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
                {
                    Debug.LogError("Error tracking Push Message. No messageId specified.");
                }
                return;
            }

            parameters = parameters ?? new Dictionary<string, object>();
            parameters.Add("message_id", messageId);
            parameters.Add("campaign_id", campaignId);
            parameters.Add("subcampaign_id", subcampaignId);
            parameters.Add("metadata", metadata);
            if (clicked)
            {
                TrackSystemEvent("sys.push_message_clicked", parameters);
            }
            else
            {
                TrackSystemEvent("sys.push_message_received", parameters);
            }
        }

        #endregion Push Events

        #region Generic Event Interface

        /// <summary>
        /// Every tracking call ends here. It validates parameters in debug builds, copies them with
        /// lowercased keys and lowercases the name. It then stamps the time, appends the event
        /// under the lock and flushes once the batch reaches MaxEventsInBatch.
        /// </summary>
        public void TrackEvent(AnalyticsEventType eventType, string eventName, AnalyticsEventPriority priority, Dictionary<string, object> parameters = null)
        {
            if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug && !ValidateExtrasDictionary(parameters))
            {
                throw new ArgumentException("Parameters for event " + eventName + " are not valid.", "parameters");
            }

            // The copy keeps later changes to the caller's dictionary out of the queued event.
            // Keys that differ only in case collapse, so "Score" and "score" leave only one of
            // their two values.
            if (parameters != null && parameters.Count > 0)
            {
                Dictionary<string, object> lowerCaseParameters = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> entry in parameters)
                {
                    lowerCaseParameters[entry.Key.ToLowerInvariant()] = entry.Value;
                }
                parameters = lowerCaseParameters;
            }

            if (eventName != null) {
                eventName = eventName.ToLowerInvariant ();
            }

            // An empty parameter dictionary is not copied and is stored as passed; null becomes
            // the shared EmptyDictionary.
            var e = new Event
            {
                EventType = (int)eventType,
                Name = eventName,
                Parameters = parameters ?? EmptyDictionary,
                Priority = (int)priority,
            };

            // Allow a component inside the plugin to force a specific time.
            // This can be helpful for system timers that should track event times instead of flush times.
            if (e.Parameters.ContainsKey("time_override"))
            {
                // The override must be a boxed long holding a UTC Windows file time, counted in
                // 100-nanosecond ticks from 1601; any other boxed type makes the unboxing cast
                // throw. It is turned into Unix milliseconds and removed, which touches only the
                // lowercased copy, never the caller's dictionary.
                var ticks = (long)e.Parameters["time_override"];
                var customTime = DateTime.FromFileTimeUtc(ticks);
                e.Time = (long)(customTime - EpochStart).TotalMilliseconds;
                e.Parameters.Remove("time_override");
            }
            else
            {
                // By default the event time is the moment of tracking, in Unix milliseconds; one
                // second past the epoch gives 1000.
                e.Time = (long)((DateTime.UtcNow - EpochStart).TotalMilliseconds);
            }

            lock (this._flushLock)
            {
                this._pendingBatch.Events.Add(e);
            }

            /*
             * Logging BEFORE flush because Flush tends to log very quickly in
             * editor and the net result is a confusingly ordered sequence in
             * the log.
             */
            if (this.IsVerbose)
            {
                Debug.Log("Tracking " + eventName + " batch has " + this._pendingBatch.Events.Count);
            }

            // Flush does nothing without a device token, so before registration the batch grows
            // past this size and is sent whole when Register flushes.
            if (this._pendingBatch.Events.Count >= MaxEventsInBatch)
            {
                this.Flush();
            }
        }

        /// <summary>
        /// Every standard event goes through here as a Game event with High priority.
        /// </summary>
        void TrackSystemEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            this.TrackEvent(AnalyticsEventType.Game, eventName, AnalyticsEventPriority.High, parameters);
        }
        #endregion Generic Event Interface

        #region Persistence Management

        /// <summary>
        /// Runs on the background worker when called from Flush and on the main thread when called
        /// from FlushAndWait. The returned id is what PostEventBuffer deletes once the batch is
        /// sent or abandoned.
        /// </summary>
        private string PersistPendingBatch(EventBatch batch)
        {
            var persistedBatchId = BatchRepository.Persist (batch);
            if (this.IsVerbose) 
            {
                _backgroundWork.Log ("Persisted " + batch.Events.Count + " events with id " + persistedBatchId);
            }
            return persistedBatchId;
        }

        private void DeletePersistedBatch(string id) {
            BatchRepository.Delete (id);
            if (this.IsVerbose) {
                Debug.Log("Deleted buffer id [" + id + "]");
            }
        }

        /// <summary>
        /// Enumerates stored batch ids on the background worker and deletes any whose stored data
        /// reads back as null. For each remaining batch it starts one PostEventBuffer on the main
        /// thread. IsFlushing is cleared by the second callback passed to ScheduleBackgroundWork,
        /// while the posts run as coroutines tracked by IsPosting.
        /// </summary>
        private void FlushPersistedBatches() {
            this.IsFlushing = true;
            _backgroundWork.ScheduleBackgroundWork(() => {
                foreach (string id in BatchRepository.PersistedBatches) {
                    if (this.IsVerbose) {
                        _backgroundWork.Log("Flushing existing batch id [" + id + "]");
                    }

                    var existingBatch = BatchRepository.Get(id);
                    if (existingBatch == null)
                    {
                        _backgroundWork.LogWarning("Batch id [" + id + "] was corrupt - removing");
                        BatchRepository.Delete(id);
                        continue;
                    }

                    _backgroundWork.ExecuteInMainThread (() => {
                        StartCoroutine (PostEventBuffer (existingBatch, id));
                    });
                }
            }, () => {
                this.IsFlushing = false;
            });
        }

        /// <summary>
        /// Unlike Flush, persists, serializes and starts the post on the main thread through
        /// FlushAndWait. When nothing is queued or no token exists, it only logs a warning.
        /// </summary>
        public void FlushOnMainThread()
        {
            if (this._pendingBatch.Events.Count > 0 &&
                this._deviceToken != null)
            {
                StartCoroutine(FlushAndWait());
            }
            else
            {
                Debug.LogWarning("Request to flush analytics events on main thread but no events are enqueued or the device is not registered");
            }
        }

        /// <summary>
        /// Does nothing when the batch is empty or no token is held. Otherwise it stamps token,
        /// next sequence number and session, then clones and clears the batch under the lock so
        /// that new events start a fresh batch. The copy goes to the background worker.
        /// </summary>
        public void Flush()
        {
            if (this._pendingBatch.Events.Count > 0 &&
                this._deviceToken != null)
            {
                EventBatch batchToSend;
                // Stamped outside the lock; the clone made next carries these values, and they
                // remain on the pending batch.
                this._pendingBatch.DeviceToken = this._deviceToken;
                this._pendingBatch.Sequence = this._batchSequence++;
                this._pendingBatch.Session = _analyticsSession;
                lock (this._flushLock)
                {
                    batchToSend = this._pendingBatch.Clone();
                    this._pendingBatch.Events.Clear();
                }

                _backgroundWork.ScheduleBackgroundWork(() => {
                    batchToSend.RemoveDuplicates();
                    if (this.IsVerbose)
                    {
                        var str = "Flushing " + batchToSend.Events.Count + " events...\n";
                        foreach (var e in batchToSend.Events)
                        {
                            str += "\tName [" + e.Name + "] DupeIndex [" + e.DupeIndex + "]\n";
                        }
                        str += "\tDevice Token: " + this.DeviceToken;
                        _backgroundWork.Log(str);
                    }
                    _numEventsFlushed += batchToSend.Events.Count;

                    // The batch is written to storage before posting, so a failed or interrupted
                    // post leaves it for FlushPersistedBatches; the serialized bytes are what gets
                    // posted.
                    var bufferId = PersistPendingBatch(batchToSend);
                    var resp = batchToSend.Serialize();

                    _backgroundWork.ExecuteInMainThread(() => {
                        // StartCoroutine must run on the main thread, so the post is handed back
                        // through ExecuteInMainThread.
                        StartCoroutine(PostEventBuffer(resp, bufferId));
                    });
                }, null);
            }
        }

        public int NumBatchesPosted
        {
            get
            {
                return _numBatchesPosted;
            }
        }

        public int NumEventsFlushed
        {
            get
            {
                return _numEventsFlushed;
            }
        }

        /// <summary>
        /// Read without the lock, so the count is only a snapshot.
        /// </summary>
        public int NumPendingEvents
        {
            get
            {
                return _pendingBatch.Events.Count;
            }
        }

        #endregion Persistence Management

        #region WWW Methods
        /// <summary>
        /// Posts one serialized batch and is responsible for deleting its persisted copy. Null,
        /// empty or over-102400-byte payloads are deleted without sending. When offline or
        /// ForceOffline is set, it sends nothing and keeps the copy. Otherwise 401, 400 and 413
        /// stop at once and delete the copy; success deletes and counts the batch; other errors
        /// retry.
        /// </summary>
        private IEnumerator PostEventBuffer(byte[] payload, string bufferId)
        {
            this.IsPosting = true;

            var isValid = true;
            if (payload == null || payload.Length == 0)
            {
                Debug.LogError("Attempt to post a null or empty event batch - will be ignored");
                isValid = false;
            }
            else if (payload.Length > 102400)
            {
                Debug.LogWarning(string.Format("Attempt to post an event batch of size {0:n0}, which is too large to send - dropping", payload.Length));
                isValid = false;
            }

            if (!isValid)
            {
                if (bufferId != null)
                {
                    DeletePersistedBatch(bufferId);
                }
                this.IsPosting = false;
                yield break;
            }

            // When sending is skipped, the batch stays in the repository, and a later
            // FlushPersistedBatches on resume or on the next Init sends it.
            if (!this.ForceOffline
                && Application.internetReachability != NetworkReachability.NotReachable) {
                var numTries = 0;
                var shouldRetry = true;
                while (shouldRetry)
                {
                    // The counter is incremented before the check, so passes 1 to 4 post and the
                    // fifth pass gives up. That is at most four requests, with a
                    // PostErrorWaitPeriod pause before tries 2 to 4.
                    if (++numTries == 5)
                    {
                        Debug.LogWarning("Failed multiple attempts to POST events - giving up");
                        if (bufferId != null)
                        {
                            DeletePersistedBatch(bufferId);
                        }
                        this.IsPosting = false;
                        yield break;
                    }
                    if (numTries > 1)
                    {
                        yield return new WaitForSeconds(PostErrorWaitPeriod);
                    }
                    if (this.IsVerbose)
                    {
                        Debug.Log("POSTing batch...");
                    }

                    // Passing a body makes WWW send a POST, and the shared header dictionary
                    // supplies the content type and auth.
                    var request = new WWW("https://" + ApiKey + BaseEventsUri, payload, _titanHeaders);
                    yield return request;
                    if (!string.IsNullOrEmpty(request.error))
                    {
                        // A final status is recognised only by these substrings in the error text;
                        // any other error message leads to a retry.
                        if (request.error.Contains("401 Unauthorized"))
                        {
                            shouldRetry = false;
                            Debug.LogError("Got Unauthorized from server, will not retry POST");
                        } else if (request.error.Contains("400 Bad Request"))
                        {
                            Debug.LogError("Got Bad Request from server, will not retry POST");
                            shouldRetry = false;
                        } else if (request.error.Contains("413"))
                        {
                            Debug.LogError("Got Entity Too Large from server. A batch was too large. Will not retry POST");
                            shouldRetry = false;
                        } else
                        {
                            Debug.LogWarning("Unexpected error while POSTing analytics events: " + request.error);
                        }

                        // After a transient error, the persisted copy is kept while the loop
                        // retries; it is deleted only when the attempts run out.
                        if (!shouldRetry && bufferId != null)
                        {
                            DeletePersistedBatch(bufferId);
                        }
                    }
                    else
                    {
                        if (this.IsVerbose)
                        {
                            var responseStatus = GetResponseStatusCode(request);
                            Debug.Log("POST complete with status " + responseStatus);
                        }

                        // A null id means the payload was never persisted, so there is nothing to
                        // delete.
                        if (bufferId != null)
                        {
                            DeletePersistedBatch(bufferId);
                            if (this.IsVerbose)
                            {
                                Debug.Log("Deleted persistent batch " + bufferId);
                            }
                        }
                        _numBatchesPosted++;
                        shouldRetry = false;
                    }
                }
            }
            else
            {
                if (this.IsVerbose)
                {
                    Debug.Log("Not POSTing events on schedule: ForceOffline = " + this.ForceOffline);
                }
            }
            this.IsPosting = false;
        }

        /// <summary>
        /// Reads the status line from the "NULL" response header, whose second space-separated word
        /// is the code, so "HTTP/1.1 204 No Content" gives 204. Without that header it returns 200
        /// when there is no error and 500 otherwise.
        /// </summary>
        private int GetResponseStatusCode(WWW response)
        {
            if (response.responseHeaders == null || !response.responseHeaders.ContainsKey("NULL"))
            {
                if (string.IsNullOrEmpty(response.error))
                {
                    return 200;
                }
                Debug.LogWarning("WWW response has no status code with error [" + response.error + "]");
                return 500;
            }
            var status = response.responseHeaders["NULL"].Split(' ')[1];
            return Convert.ToInt32(status);
        }
        #endregion
        /// <summary>
        /// Attaches AnalyticsServiceAndroid, publishes it through Instance and starts Init on it.
        /// Awake runs inside AddComponent, so ApiKey, BuildType and IsStrictMode must be set before
        /// this call.
        /// </summary>
        public static void Instantiate(GameObject host)
        {
            var implType = typeof(AnalyticsServiceAndroid);
            host.AddComponent(implType);
            Instance = host.GetComponent<AnalyticsService>();
            Instance.StartCoroutine(Instance.Init());
        }

        /// <summary>
        /// Polls reachability every 10 seconds and reports the starting state once. On each change
        /// it reports the new state. When the device goes from unreachable to reachable and a token
        /// is held, it flushes at once instead of waiting for the periodic flush.
        /// </summary>
        private IEnumerator HandleConnectivityChanges()
        {
            var lastReachability = Application.internetReachability;
            this.ReportNetworkState(lastReachability);
            while (true)
            {
                var curReachability = Application.internetReachability;
                if (curReachability != lastReachability)
                {
                    if (lastReachability == NetworkReachability.NotReachable
                        && curReachability != NetworkReachability.NotReachable
                        && this._deviceToken != null)
                    {
                        this.Flush();
                    }
                    this.ReportNetworkState(curReachability);
                    lastReachability = curReachability;
                }
                yield return new WaitForSeconds(10.0f);
            }
        }

        /// <summary>
        /// Maps carrier data to "cell", local area network to "wifi" and anything else,
        /// NotReachable included, to "none", sent as the sys.network_state device property.
        /// </summary>
        private void ReportNetworkState(NetworkReachability currentReachability)
        {
            var netState = "none";
            if (currentReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                netState = "cell";
            }
            else if (currentReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                netState = "wifi";
            }
            this.SetDeviceProperty("sys.network_state", netState);
        }

        /// <summary>
        /// Reads alternating key and value entries: { "a", 1, "b", 2 } gives a=1, b=2. An odd
        /// trailing key gets null, so { "a", 1, "b" } gives b=null, and a repeated key keeps its
        /// last value. A non-string key is skipped with a warning outside debug builds and throws
        /// in debug builds, as does a null array.
        /// </summary>
        public static Dictionary<string, object> ToExtrasDictionary(object[] parameters)
        {
            var extras = new Dictionary<string, object>();
            if (parameters == null)
            {
                var str = string.Empty;
                Debug.LogWarning(str);
                if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
                {
                    throw new ArgumentException(str, "parameters");
                }
            }
            else
            {
                for (var i = 0; i < parameters.Length; i += 2)
                {
                    var key = parameters[i];
                    var val = i + 1 < parameters.Length ? parameters[i + 1] : null;
                    if (!(key is string))
                    {
                        var str = string.Empty;
                        Debug.LogWarning(str);
                        if (BuildType == AnalyticsBuildType.AnalyticsBuildDebug)
                        {
                            throw new ArgumentException(str, "parameters");
                        }
                    }
                    else
                    {
                        extras[(string)key] = val;
                    }
                }
            }
            return extras;
        }

        /// <summary>
        /// Posts one batch right away and waits for that post to finish. The
        /// PostEventBuffer call can itself make up to four attempts.
        /// </summary>
        private IEnumerator FlushAndWait()
        {
            Debug.Log("Flushing analytics events on the main thread - this is not a normal action in production builds...");
            var origNumBatchesPosted = this.NumBatchesPosted;
            // Unlike Flush, it does not check for a token or for events; FlushOnMainThread checks
            // both before starting it. Persisting and serializing happen here on the main thread
            // rather than on the background worker.
            var batchToSend = this.PrepareToSendPendingBatch();
            batchToSend.RemoveDuplicates();
            this._numEventsFlushed += batchToSend.Events.Count;
            var bufferId = PersistPendingBatch(batchToSend);
            var resp = batchToSend.Serialize();
            // The batch is posted once; PostEventBuffer retries transient errors itself, and a
            // batch kept while offline stays persisted for FlushPersistedBatches to pick up later.
            if (this.NumBatchesPosted <= origNumBatchesPosted)
            {
                yield return StartCoroutine(this.PostEventBuffer(resp, bufferId));
            }
            Debug.Log("Finished flushing analytics events on the main thread");
        }

        /// <summary>
        /// Does the same stamping and clone-then-clear as Flush, and each call uses up one sequence
        /// number.
        /// </summary>
        private EventBatch PrepareToSendPendingBatch()
        {
            this._pendingBatch.DeviceToken = this._deviceToken;
            this._pendingBatch.Sequence = this._batchSequence++;
            this._pendingBatch.Session = _analyticsSession;
            EventBatch batchToSend;
            lock (this._flushLock)
            {
                batchToSend = this._pendingBatch.Clone();
                this._pendingBatch.Events.Clear();
            }
            return batchToSend;
        }

        /// <summary>
        /// Set only by Instantiate and null until then.
        /// </summary>
        public static AnalyticsService Instance { get; private set; }
    }
}
