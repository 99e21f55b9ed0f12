using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Cymetec.Platform.MessagePack;

namespace Cymetec
{

	/// A Unity MonoBehaviour that provides analytics services for Unity projects. Use Instantiate to attach the
	/// platform implementation to a host GameObject.
	///
	/// The scope of this class is to receive analytics events from within a Unity game, then serialize and batch those
	/// events to be sent to the analytics APIs. It also handles registration of the device, persistence of batches
	/// and network connectivity errors.
	///
	/// A client project may add any number of events for tracking by calling TrackEvent with a key and a
	/// Dictionary<string,object> of values. These events are buffered in memory and flushed in a batch every
	/// flushPeriodSeconds, or as soon as MaxEventsInBatch events are pending. In the event that an immediate flush
	/// is desired, call Flush().
	///
	/// Pending events are also flushed when the application is paused, and persisted batches are posted again when
	/// it is resumed.
	///
	/// Event properties and device properties:
	/// 	- event properties are sent every time an event is tracked.
	/// 	- device properties are set once with SetDeviceProperty and apply to subsequent events
public class AnalyticsService : MonoBehaviour
{
    private SPRemoteConfig remoteConfig;


    public static Action<string> OnDeviceTokenReceived;

    // batch events sent to analytics service to avoid throttling
    private const float throttlePeriod = 90f;
    private const float postErrorWaitPeriod = .25f;
    internal const int MaxEventsInBatch = 30;



    // URL to base of analytics service endpoints
    private static string baseEventsUri { get { return CymetecPlatform.Instance.SDKConfig.AnalyticsEventsUri; } }

    // URL to endpoint responsible for creating application request tokens
    private static string baseRegistrarUri { get { return CymetecPlatform.Instance.SDKConfig.AnalyticsRegistrarUri; } }

    // header key to api token
    private const string titanAuthHeaderKey = "x-cymetec-titan-auth";

    // header key to strict mode indicator
    private const string titanStrictModeKey = "X-Titan-Strict-Mode";

    // the analytics service singleton
    private static AnalyticsService instance;

    // headers for all requests to analytics service
    private Dictionary<string, string> titanHeaders = new Dictionary<string, string> {
        {"Accept", "application/x-msgpack"},
        { "Content-Type", "application/x-msgpack" },
    };

    // the batch we are building
    private EventBatch pendingBatch = new EventBatch();

    // constant analytics session
    private string analyticsSession = Guid.NewGuid().ToString("N");

    // the sequence number in current analytics session
    private int batchSequence = 1;

    protected const string prefKeyPrefix = "Cymetec.Analytics.";
    private const string deviceTokenPrefKey = prefKeyPrefix + "DeviceToken";
    private const string clientGeneratedIdPrefKey = prefKeyPrefix + "ClientGeneratedId";
    private const string installTrackedPrefKey = prefKeyPrefix + "InstallTracked";


    // the token assigned to this user/device by the analytics service
    private string deviceToken = null;

    // the number of batches sent during this session. Exposed for testing.
    private int numBatchesPosted = 0;

    // the number of events flushed during this session. Exposed for testing.
    private int numEventsFlushed = 0;



    // the API key that the client game must use when posting/sending events to the service
    public static string ApiKey { get; set; }

    // the type of build this as for flavors. Used to turn on/off testing.
    public static AnalyticsBuildType BuildType { get; set; }

    // should the Analytics Service validate all setting against server configuration.
    public static bool IsStrictMode { get; set; }

    protected virtual void Awake()
    {
        if (string.IsNullOrEmpty(ApiKey))
        {
            Debug.LogError(
                "You have not specified an API key for analytics - the analytics system will not work until you do!");
        }
        else
        {
            // The key is sent as an auth header on every request, and it also forms the host name
            // in the request URLs.
            titanHeaders[titanAuthHeaderKey] = ApiKey;
            if (IsStrictMode)
            {
                titanHeaders[titanStrictModeKey] = "true";
            }
            // The batch list is replaced under the lock because TrackEvent and Flush use the same
            // lock. With no API key the list is left as built by EventBatch.
            lock (flushLock)
            {
                pendingBatch.Events = new List<Event>();
            }
        }

        remoteConfig = GetComponent< SPRemoteConfig >() ?? gameObject.AddComponent< SPRemoteConfig >();
        backgroundWork = CymetecPlatform.Instance.BackgroundWork;
        
    }

    public bool IsFlushing { get { return isFlushing; } }
    private bool isFlushing = false;

    public bool IsPosting { get { return isPosting;} }
    private bool isPosting = false;


    protected virtual void CreateBatchRepository()
    {
        //Default to non-web repository
        batchRepository = new DesktopEventBatchRepository();
    }

    protected IEventBatchRepository batchRepository;
    public IEventBatchRepository BatchRepository { get { return batchRepository; } }

    public bool IsVerbose { get; set; }

    public bool ForceOffline { get; set; }

    /// <summary>The singleton instance of the AnalyticsService. This is created automatically. Don't touch.</summary>
    /// <value>The instance.</value>
    public static AnalyticsService Instance { get { return instance; } }

    public int flushPeriodSeconds = 120;

    private readonly object flushLock = new object();

    public void Uninstall()
    {
        // Delete all client-created analytics prefs such that 
        // the next time a client instantiates the AnalyticsService,
        // it will appear to the service as though it is encountering
        // a fresh install.
        PlayerPrefs.DeleteKey(deviceTokenPrefKey);
        PlayerPrefs.DeleteKey(clientGeneratedIdPrefKey);
        PlayerPrefs.DeleteKey(installTrackedPrefKey);
        PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.os_version");
        PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.app_version");
        PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.sdk_version");
        PlayerPrefs.DeleteKey(prefKeyPrefix + "sys.locale");
        PlayerPrefs.DeleteKey("Cymetec.Editor.AdId");
        PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
        PlayerPrefs.DeleteKey("Cymetec.Editor.VendorId");
        PlayerPrefs.DeleteKey("Cymetec.Editor.DeviceId");
        PlayerPrefs.DeleteKey("Cymetec.Editor.AndroidId");
    }

    /// <summary>The device token assigned to this user by the analytics service</summary>
    /// <value>The device token.</value>
    public string DeviceToken { get { return deviceToken; } }

    /// <summary>Whether to report client metrics.</summary>
    bool ShouldReportClientMetrics()
    {
        if (!remoteConfig.reportClientMetricsEnabled)
        {
            return false;
        }

        // -1 marks the bucket as not yet computed; any real bucket is in 0..100.
        if (_deviceSamplingBucket < 0)
        {
            const float maxByte = 255f;

            // The first two hex characters of the token give 0-255, scaled to 0-100; e.g. "80" is
            // 128, so 128/255*100 is about 50.2. The bucket is computed once and cached, so it
            // stays fixed for this device token and throws if the token is shorter than two
            // characters or not hex.
            _deviceSamplingBucket = (int.Parse(deviceToken.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / maxByte) * 100;
        }

        // A device is sampled when its bucket is at or below the configured percentage, so 0
        // samples only tokens starting with "00" and 100 samples all.
        return _deviceSamplingBucket <= remoteConfig.clientMetricsSamplingDevicePercentage;
    }

    float _deviceSamplingBucket = -1;

    /// <summary>
    /// Preallocated for about 20 seconds at 120 fps so the per-frame Add rarely resizes.
    /// </summary>
    private readonly List<float> _fpsSamples = new List<float>(2400);


    private IEnumerator Init()
    {
        pendingBatch.BuildType = (int)BuildType;
        pendingBatch.Session = analyticsSession;
        CreateBatchRepository();

        // Registration finishes before standard properties or persisted batches are sent, because
        // Flush and the sampling bucket both need a token.
        yield return StartCoroutine(GetDeviceToken());

        if (IsVerbose)
        {
            Debug.Log("Got device token [" + DeviceToken + "]");
        }

        TrackStandardProperties();
        StartCoroutine(HandleConnectivityChanges());

        FlushPersistedBatches();

        if (ShouldReportClientMetrics())
        {
            StartCoroutine(ReportClientMetrics());
        }

        // Periodic flush for the lifetime of the component; it yields before each flush, so the
        // first one comes a full period after setup.
        do
        {
            yield return new WaitForSeconds(flushPeriodSeconds);
            Flush();
        } while (true);
    }
    
    protected bool ShouldTrackEvent(string eventName)
    {
        switch(eventName)
        {
            case "sys.client_metrics":
                // Range(int, int) excludes the upper bound, so the roll is 1..99; a percentage of
                // 99 or more always tracks and 0 never does.
                return UnityEngine.Random.Range(1, 100) <= remoteConfig.clientMetricsSamplingEventPercentage;
                
            default:
                return false;
        }
    }

    private IEnumerator ReportClientMetrics()
    {
        while (true)
        {
            float elapsed = 0;

            if (!ShouldTrackEvent("sys.client_metrics"))
            {
                // When this window is skipped, the coroutine still waits 20 seconds of frame time
                // before rolling again, so the sampling decision is made once per window.
                while (elapsed < 20f)
                {
                    elapsed += Time.deltaTime;
                    yield return null;
                }
            
                continue;
            }
            
            float minFps = float.MaxValue;
            float maxFps = 0;
            float avgFps = 0;

            _fpsSamples.Clear();

            while (elapsed < 20f)
            {
                elapsed += Time.deltaTime;

                // Frames per second from the last frame's duration; e.g. a 0.016 s frame gives
                // 62.5.
                float fps = 1 / Time.deltaTime;

                _fpsSamples.Add(fps);

                if (fps < minFps)
                {
                    minFps = fps;
                }

                if (fps > maxFps)
                {
                    maxFps = fps;
                }

                avgFps += fps;

                yield return null;
            }

            // The count is at least one here because the loop always runs one frame before elapsed
            // can reach 20.
            avgFps /= _fpsSamples.Count;

            float sqrDiffSum = 0;

            foreach (float fps in _fpsSamples)
            {
                float diff = fps - avgFps;

                diff *= diff;

                sqrDiffSum += diff;
            }

            // Population standard deviation over every frame sample in the 20 second window.
            float standardDeviation = Mathf.Sqrt(sqrDiffSum / _fpsSamples.Count);
            string sceneName = SceneManager.GetActiveScene().name;

            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "min_fps", minFps },
                { "max_fps", maxFps },
                { "avg_fps", avgFps },
                { "standard_deviation", standardDeviation },
                { "scene", sceneName },
                { "time_in_scene", Time.timeSinceLevelLoad }
            };
 
            TrackEvent(AnalyticsEventType.Game, "sys.client_metrics", AnalyticsEventPriority.Low, parameters);

            // Coefficient of variation as a percentage; e.g. a deviation of 6 over an average of
            // 60 gives 10%.
            float coeficientOfVariation = standardDeviation / avgFps * 100;
 
            Debug.Log(string.Format("FPS: Avg {0:n0}, Min {1:n0}, Max {2:n0}, StdDev {3:n1}, CV {4:n1}%", avgFps, minFps, maxFps, standardDeviation, coeficientOfVariation));
        }
    }



    protected virtual UInt64 GetUsedBytes()
    {
        throw new NotImplementedException("GetUsedBytes not implemented for this platform");
    }

    // calls SetDeviceProperty for our "standard" device properties, such as:
    // - os
    // - app version
    // - sdk version
    // - locale
    // - gpu and memory
    protected virtual void TrackStandardProperties()
    {
        string osKey = prefKeyPrefix + "sys.os_version";
        string os = NativeInfo.GetOSVersion();
        // Standard properties are sent only when they differ from the last value stored in
        // PlayerPrefs, which keeps a property event from being emitted on every launch.
        if (os != PlayerPrefs.GetString(osKey))
        {
            SetDeviceProperty("sys.os_version", os);
            PlayerPrefs.SetString(osKey, os);
        }

        string appVersionKey = prefKeyPrefix + "sys.app_version";
        string version = NativeInfo.GetAppVersion();
        if (version != PlayerPrefs.GetString(appVersionKey))
        {
            SetDeviceProperty("sys.app_version", version);
            PlayerPrefs.SetString(appVersionKey, version);
        }

        string sdkVersionKey = prefKeyPrefix + "sys.sdk_version";
        string sdkVersion = "2.14.2";
        if (sdkVersion != PlayerPrefs.GetString(sdkVersionKey))
        {
            SetDeviceProperty("sys.sdk_version", sdkVersion);
            PlayerPrefs.SetString(sdkVersionKey, sdkVersion);
        }

        string localeKey = prefKeyPrefix + "sys.locale";
        string locale = NativeInfo.GetLocale();
        if (locale != PlayerPrefs.GetString(localeKey))
        {
            SetDeviceProperty("sys.locale", locale);
            PlayerPrefs.SetString(localeKey, locale);
        }

        string gpuNameKey = prefKeyPrefix + "sys.gpu_name";
        string gpuName = SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName;
        if (gpuName != PlayerPrefs.GetString(gpuNameKey))
        {
            SetDeviceProperty("sys.gpu_name", gpuName);
            PlayerPrefs.SetString(gpuNameKey, gpuName);
        }

        string jailBrokenKey = prefKeyPrefix + "sys.is_rooted";
        bool? rooted = NativeInfo.IsRooted();
        // The tri-state is stored as an int: -1 unknown, 0 no, 1 yes. A missing pref reads as 0,
        // so a first run on a device that is not rooted sends nothing.
        int rootedNumeric = (rooted == null) ? -1 : ((bool)rooted ? 1 : 0);
        if (rootedNumeric != PlayerPrefs.GetInt(jailBrokenKey))
        {
            SetDeviceProperty("sys.is_rooted", rooted);
            PlayerPrefs.SetInt(jailBrokenKey, rootedNumeric);
        }

        // Hardware figures and push state are sent on every start, with no change check.
        SetDeviceProperty("sys.processor_count", SystemInfo.processorCount);
        SetDeviceProperty("sys.processor_frequency_mhz", SystemInfo.processorFrequency);
        SetDeviceProperty("sys.system_memory", SystemInfo.systemMemorySize);
        SetDeviceProperty("sys.graphics_memory", SystemInfo.graphicsMemorySize);

        SetDeviceProperty("sys.push_enabled", NativeInfo.GetPushNotificationsEnabled());

        string adsSDKVersionKey = prefKeyPrefix + "sys.ads_sdk_version";
        string adsSDKVersion = CymetecPlatform.Instance.AdsManager.GetAdsSDKVersion();
        // A null ads SDK version is skipped and never stored.
        if (adsSDKVersion != null && adsSDKVersion != PlayerPrefs.GetString(adsSDKVersionKey))
        {
            SetDeviceProperty("sys.ads_sdk_version", adsSDKVersion);
            PlayerPrefs.SetString(adsSDKVersionKey, adsSDKVersion);
        }
    }

    private string ClientGeneratedId
    {
        get
        {
            // Created once per install and kept in PlayerPrefs, so it stays the same across
            // launches until Uninstall deletes it.
            if (clientGeneratedId == null)
            {
                if (PlayerPrefs.HasKey(clientGeneratedIdPrefKey))
                {
                    clientGeneratedId = PlayerPrefs.GetString(clientGeneratedIdPrefKey);
                }
                else
                {
                    clientGeneratedId = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(clientGeneratedIdPrefKey, clientGeneratedId);
                }
            }
            return clientGeneratedId;
        }
    }

    private string clientGeneratedId = null;

    protected virtual IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
    {
        yield break;
    }

    private Dictionary<string, object> BuildDefaultRegistrationProperties()
    {
        return new Dictionary<string, object>
        {
            {"sys.platform", "other"},
            {"sys.store", "other"},
            {"sys.client_generated_id", ClientGeneratedId},
            {"sys.sdk_version", "2.14.2"},
            {"sys.bundle", NativeInfo.GetPackageName()},
            {"sys.app_version", NativeInfo.GetAppVersion()},
            {"sys.os_version", NativeInfo.GetOSVersion()},
            {"sys.model", SystemInfo.deviceModel},
            {"sys.locale", NativeInfo.GetLocale()},
            {"sys.build", BuildType},
            {"sys.carrier", NativeInfo.GetDeviceCarrier()}
        };
    }



    // contact analytics service to get (or generate) a device token unique to this install or return a locally
    // cached token
    private IEnumerator GetDeviceToken()
    {
        if (PlayerPrefs.HasKey(deviceTokenPrefKey))
        {
            this.deviceToken = PlayerPrefs.GetString(deviceTokenPrefKey);

            if (OnDeviceTokenReceived != null)
                OnDeviceTokenReceived(this.deviceToken);

            yield return StartCoroutine(Register());
        }
        else
        {
            yield return StartCoroutine(Register(true));
        }
    }

    private IEnumerator Register(bool withDeviceTokenCallback = false)
    {
        Dictionary<string, object> registrationProperties = BuildDefaultRegistrationProperties();
        yield return StartCoroutine(PopulateRegistrationProperties(registrationProperties));

        if (IsVerbose)
        {
            string propString = "Registering with:\n";
            foreach (var kvp in registrationProperties)
            {
                propString += kvp.Key + "=" + kvp.Value + "\n";
            }

            Debug.Log(propString);
        }

        byte[] serializedRegistrationProps = MsgPackSerializer.SerializeObject(registrationProperties);

        bool shouldContinue = true;

        do
        {

            // While offline, registration just waits and checks again, without counting attempts.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(5.0f);
            }
            else
            {
                WWWForm registerForm = new WWWForm();
                using (UnityWebRequest registerWWWRequest = UnityWebRequest.Post("https://" + AnalyticsService.ApiKey + baseRegistrarUri, registerForm))
                {
                    UploadHandlerRaw handler = new UploadHandlerRaw(serializedRegistrationProps);
                    registerWWWRequest.uploadHandler = handler;
                    foreach (var titanHeader in titanHeaders)
                    {
                        registerWWWRequest.SetRequestHeader(titanHeader.Key, titanHeader.Value);
                    }

                    yield return registerWWWRequest.SendWebRequest();

                    bool isError = registerWWWRequest.isNetworkError || registerWWWRequest.isHttpError;

                    if (isError)
                    {
                        switch (registerWWWRequest.responseCode)
                        {
                            // 401 and 400 stop registration for good, so the device never gets a
                            // token this session and nothing is flushed.
                            case 401:
                                Debug.LogError("Invalid API key - please configure your game with your Cymetec Analytics API key");
                                shouldContinue = false;
                                break;
                            case 400:
                                Debug.LogError("Got BAD_REQUEST from server for device token :" + registerWWWRequest.error);
                                shouldContinue = false;
                                break;
                            default:
                                Debug.LogWarning("Error requesting device token: [" + registerWWWRequest.error + "]");

                                try
                                {
                                    Response title = MsgPackSerializer.Deserialize<Response>(registerWWWRequest.downloadHandler.data);
                                    Debug.LogWarning("Response from server: " + title.ErrorMessage);
                                }
                                catch (Exception)
                                {
                                    Debug.Log("Response from server wasn't parseable as msgpack: [" + registerWWWRequest.downloadHandler.text + "]");
                                }

                                break;
                        }
                    }
                    else
                    {
                        RegisterResponse response = MsgPackSerializer.Deserialize<RegisterResponse>(registerWWWRequest.downloadHandler.data);
                        deviceToken = response.DeviceToken;
                        // The token is stored before the callback and flush so that later launches
                        // take the cached path.
                        PlayerPrefs.SetString(deviceTokenPrefKey, deviceToken);
                        if (OnDeviceTokenReceived != null && withDeviceTokenCallback)
                        {
                            OnDeviceTokenReceived(this.deviceToken);
                        }

                        // Events tracked before registration could not be flushed, so they are
                        // sent as soon as the token arrives.
                        Flush();
                    }
                }
            }

            // Any other failure retries after one second until a token is obtained.
            if (deviceToken == null)
            {
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                shouldContinue = false;
            }
        } while (shouldContinue);
    }

    private void OnApplicationPause(bool isPaused)
    {
        HandleApplicationPaused(isPaused);

    }

    public void HandleApplicationPaused(bool isPaused)
    {
        // don't flush/flushperistedbatches if we haven't first gotten a device token
        if (deviceToken != null)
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

    // track the device lat (or lattitude if you prefer)
    public void TrackLat(string lat)
    {
        SetDeviceProperty("sys.lat", lat);
    }

    // delete the previously tracked latitude setting
    public void RemoveLat()
    {
        ClearDeviceProperty("sys.lat");
    }

    // track the device lng (or longitude)
    public void TrackLng(string lng)
    {
        SetDeviceProperty("sys.lng", lng);
    }

    // remove the device's longitude if previously set
    public void RemoveLng()
    {
        ClearDeviceProperty("sys.lng");
    }

    // track the device's age
    public void TrackAge(int age)
    {
        SetDeviceProperty("sys.age", age.ToString());
    }

    // removed the device's age  if previously set
    public void RemoveAge()
    {
        ClearDeviceProperty("sys.age");
    }

    // track the device's gender
    public void TrackGender(string gender)
    {
        SetDeviceProperty("sys.gender", gender);
    }

    // remove the device's gender if previously set
    public void RemoveGender()
    {
        ClearDeviceProperty("sys.gender");
    }

    // track the device's user id
    public void TrackUserID(string userId)
    {
        SetDeviceProperty("sys.user_id", userId);
    }

    // remove the device's user id if previously set
    public void RemoveUserID()
    {
        ClearDeviceProperty("sys.user_id");
    }

    // track the device's associated facebook id
    public void TrackFacebookID(string facebookId)
    {
        SetDeviceProperty("sys.facebook_id", facebookId);
    }

    // delete the device's facebook id, if previously set
    public void RemoveFacebookID()
    {
        ClearDeviceProperty("sys.facebook_id");
    }

    // track the device's store
    public void TrackStore(string store)
    {
        SetDeviceProperty("sys.store", store);
    }

    // remove the device's store if previously set
    public void RemoveStore()
    {
        ClearDeviceProperty("sys.store");
    }

    // track the device's token
    public void TrackPushToken(string token)
    {
        SetDeviceProperty("sys.push_token", token);
    }

    // remove the device's token if previously set
    public void RemovePushToken()
    {
        ClearDeviceProperty("sys.push_token");
    }

    // set an arbitrary device prop that will be applied to subsequent events
    public void SetDeviceProperty(string propName, object propValue)
    {
        TrackEvent(AnalyticsEventType.DeviceProperty, propName, AnalyticsEventPriority.High, new Dictionary<string, object> { { propName, propValue } });
    }

    // clear an arbitrary device prop that was previously set
    public void ClearDeviceProperty(string propName)
    {
        TrackEvent(AnalyticsEventType.UnregisterDeviceProperty, propName, AnalyticsEventPriority.High, null);
    }

    // clear ALL arbitrary device props that were previously set
    public void ClearDeviceProperties()
    {
        TrackEvent(AnalyticsEventType.ClearDeviceProperties, string.Empty, AnalyticsEventPriority.High, null);
    }


    // assign the current device an A/B test variant
    public void AssignABTest(string test, string variant)
    {
        Dictionary<string, object> eventExtras = new Dictionary<string, object>();

        eventExtras.Add("test_name", test);
        eventExtras.Add("variant", variant);

        TrackEvent(AnalyticsEventType.ABTest, "sys.ab_test", AnalyticsEventPriority.High, eventExtras);
    }

    // track an installation, once per install
    public void TrackInstall(Dictionary<string, object> parameters = null)
    {
        var installAlreadyTracked = PlayerPrefs.GetInt(installTrackedPrefKey);
        // The flag is set even when tracking is disabled, so the install is considered at most
        // once per install.
        if (installAlreadyTracked == 0)
        {
            if (CymetecPlatform.ShouldTrackInstall)
            {
                SPLogger.Log("CymetecPlatform - Tracked install");
                TrackSystemEvent("sys.install", parameters);
            }
            else
            {
                SPLogger.LogWarning("CymetecPlatform - Did not track install");
            }

            PlayerPrefs.SetInt(installTrackedPrefKey, 1);
        }

    }

    // ensure that the type of the parameter passed is supported by the analytics service. Unsupported types are:
    // Stack
    // Queue
    // Vector3
    // Quaternion
    // Color
    // List
    // Dictionary
    // Rect
    // Calculation
    private bool ValidateEventParameter(object p)
    {
        bool isValid = true;
        if (p != null)
        {
            Type t = p.GetType();
            // Exact type match against the supported list, with any enum allowed; subclasses and
            // boxed types outside the list are rejected, while null always passes.
            if (supportedEventParamTypes.IndexOf(t) < 0 && !(p is Enum))
            {
                isValid = false;
            }
        }

        return isValid;
    }

    // ensure that the type of the parameter passed is supported by the analytics service. Unsupported types are:
    // Stack
    // Queue
    // Vector3
    // Quaternion
    // Color
    // List
    // Dictionary
    // Rect
    // Calculation
    private bool ValidateExtrasDictionary(Dictionary<string, object> dict)
    {
        if (dict == null)
            return true;

        foreach (var d in dict)
        {
            if (!ValidateEventParameter(d.Value))
            {
                return false;
            }
        }
        return true;
    }

    // track that the app has opened at the current game level
    public void TrackAppOpen(string level, Dictionary<string, object> parameters = null)
    {
        SPBenchmarker.Instance.MarkMilestone("AnalyticsService.TrackAppOpen [1]");

        parameters = parameters ?? new Dictionary<string, object>();
        // Add throws if the caller's dictionary already holds "level" or "is_warm_start". The
        // caller's dictionary is also modified.
        parameters.Add("level", level);
        // False only for the first app open tracked in this component's lifetime; every later call
        // reports a warm start.
        parameters.Add("is_warm_start", isWarmStart);

        TrackSystemEvent("sys.app_open", parameters);
        isWarmStart = true;
    }

    public void TrackAppOpen(int level, Dictionary<string, object> parameters = null)
    {
        SPBenchmarker.Instance.MarkMilestone("AnalyticsService.TrackAppOpen [2]");

        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("level", level);
        parameters.Add("is_warm_start", isWarmStart);

        TrackSystemEvent("sys.app_open", parameters);
        isWarmStart = true;
    }

    public void TrackFirstTimeExperienceFlow(int step, bool complete, bool skipped, int duration, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("step", step);
        parameters.Add("fte_complete", complete);
        parameters.Add("skip", skipped);
        parameters.Add("duration", duration);

        TrackSystemEvent("sys.fte_flow", parameters);
    }

    // track a payment that purchases items in-game
    public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyName, string special, string specialId,
        string storeSku, string gameSku, string paymentId, string context, Dictionary<string, object> parameters = null)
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

        TrackSystemEvent("sys.payment", parameters);
    }

    // track that a user has levelled up (this is not app opens) through the game
    public void TrackLevelUp(string previousLevel, string level, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("previous_level", previousLevel);
        parameters.Add("level", level);

        TrackSystemEvent("sys.level_up", parameters);
    }

    // track the registration event for the user (e.g. the process of linking, say a guest account with a real email
    // address based account), note that this does not denote a new install or referral install
    public void TrackRegistration(string email, string type, string error, bool isNew, Dictionary<string, object> parameters = null)
    {
        if (BuildType == AnalyticsBuildType.PROD)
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
        // A null error is sent as the string "0".
        parameters.Add("error", error ?? "0");
        parameters.Add("is_new", isNew);
        TrackSystemEvent("sys.registration", parameters);
    }

    // track a user's viral action e.g. sharing, messaging, or inviting other family members
    public void TrackViral(string type, Dictionary<string, object> parameters = null)
    {
        if (BuildType == AnalyticsBuildType.PROD)
        {
            if (string.IsNullOrEmpty(type))
            {
                Debug.LogError("Error tracking viral. No type specified.");
                return;
            }
        }

        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("viral_type", type);
        TrackSystemEvent("sys.viral", parameters);
    }

    // track a user's action on a promotion
    public void TrackPromo(string action, string type, string promoId, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("promo_id", promoId);
        parameters.Add("action", action);
        parameters.Add("type", type);
        TrackSystemEvent("sys.promo", parameters);
    }

    // track the receipt of a game achievement e.g. GameCenter achievements
    public void TrackAchievement(string achievementId, string achievementName, string achievementSystem, Dictionary<string, object> parameters = null)
    {
        if (BuildType == AnalyticsBuildType.PROD)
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
        TrackSystemEvent("sys.achievement", parameters);
    }

    // track a user connection based on service e.g. "facebook"
    public void TrackConnect(string connection, string firstName, string lastName, Gender gender, int birthYear,
        int birthMonth, int birthDay, string id, string email, Dictionary<string, object> parameters = null)
    {
        if (BuildType == AnalyticsBuildType.PROD)
        {
            if (string.IsNullOrEmpty(connection))
            {
                Debug.LogError("Error tracking connect. No connection specified.");
                return;
            }
        }

        string birthday;
        // Only the month is zero-padded; e.g. 1990, 3, 7 gives "1990-03-7".
        if (birthMonth < 10)
        {
            birthday = birthYear.ToString() + "-0" + birthMonth + '-' + birthDay;
        }
        else
        {
            birthday = birthYear.ToString() + "-" + birthMonth + '-' + birthDay;
        }

        string sGender;
        switch (gender)
        {
            case Gender.Other:
                sGender = "O";
                break;
            case Gender.Male:
                sGender = "M";
                break;
            case Gender.Female:
                sGender = "F";
                break;
            default:
                sGender = "U";
                break;
        }

        parameters = parameters ?? new Dictionary<string, object>();

        parameters.Add("connection", connection);
        parameters.Add("first_name", firstName);
        parameters.Add("last_name", lastName);
        parameters.Add("birthday", birthday);
        parameters.Add("gender", sGender);
        parameters.Add("id", id);
        parameters.Add("email", email);

        TrackSystemEvent("sys.connect", parameters);
    }

    // track a transaction in the game e.g. when the player sends you fire
    public void TrackGameTransaction(string transactionType, string transactionDescription, string transactionId, string itemId, int quantity, Dictionary<string, object> parameters = null)
    {
        if (BuildType == AnalyticsBuildType.PROD)
        {
            if ((transactionId == null || itemId == null || quantity == 0))
            {
                Debug.LogError("TrackGameTransaction requires transactionId, itemId, and quantity to be non-null or non-zero");
                return;
            }
        }

        parameters = parameters ?? new Dictionary<string, object>();
        // Indexer assignment here overwrites caller keys rather than throwing on duplicates,
        // unlike the other Track methods.
        parameters["transaction_type"] = transactionType;
        parameters["memo"] = transactionDescription;
        parameters["titan_transaction_id"] = transactionId;
        parameters["item_id"] = itemId;
        parameters["quantity"] = quantity;

        TrackSystemEvent("sys.game_transaction", parameters);
    }

    // record a heartbeat in the game to denote usage or connectivity
    public void TrackHeartbeat(Dictionary<string, object> parameters = null)
    {
        TrackSystemEvent("sys.heartbeat", parameters);
    }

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

        TrackSystemEvent("sys.os_dialogue", parameters);
    }

    public void TrackErrorNotification(string errorType, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("type", errorType);

        TrackSystemEvent("sys.error_notification", parameters);
    }

    /// <summary>
    /// When clients start up the game, you can track how much time each successive milestone load step takes with this event.
    /// 
    /// Usually to help ensure DAUs don't drastically change due to increased load times.
    /// </summary>
    /// <param name="phaseCompleted"> The name of each startup stage milestone ending]</param>
    /// <param name="phaseTime">		How long the most recently completed stage took.</param>
    /// <param name="totalTime">    The time to load the app since start (including previous milestones).</param>
    /// <param name="firstOpen">    Whether this is the first time the player has launched the app (defined by whatever criteria the client code decides).</param>
    /// <param name="parameters">   Any extra key values to send in the event.</param>
    /// <returns>Void</returns>
    public void TrackStartupTimingEvent(string phaseCompleted, float phaseTime, float totalTime, bool firstOpen, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("phase_completed", phaseCompleted);
        parameters.Add("phase_time", phaseTime);
        parameters.Add("total_time", totalTime);
        parameters.Add("first_open", firstOpen);

        TrackSystemEvent("sys.startup_timing", parameters);
    }

    /// <summary>
    /// Tracks the time taken by the app install flow
    /// </summary>
    /// <param name="installTime"> The time to install the with the extra resources</param>
    /// <param name="parameters"> Any extra key values to send in the event.</param>
    public void TrackInstallTime(float installTime, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("duration", installTime);
        TrackSystemEvent("sys.install_time", parameters);
    }

    // track that a push token was received
    public void TrackPushTokenReceived(string token, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("push_token", token);

        TrackSystemEvent("sys.push_token_received", parameters);
    }

    // track that a notification was opened, with its type and payload
    public void TrackNotificationOpen(string notificationType, string notificationPayload, Dictionary<string, object> parameters = null)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        parameters.Add("notification_type", notificationType);
        parameters.Add("notification_payload", notificationPayload);
        TrackSystemEvent("sys.notification", parameters);
    }

    /// The fundamental method to track any event.
    /// 	- All event keys are lowercase
    /// 	- All parameter keys are lowercase
    /// Allowable Parameter Types:
    /// 	- Any number,
    /// 	- Any string. If you want null: express it as an empty string
    /// 	- Any enum
    /// 	- No other objects or collections.
    public void TrackEvent(AnalyticsEventType eventType, string eventName, AnalyticsEventPriority priority, Dictionary<string, object> parameters = null)
    {
        if (BuildType == AnalyticsBuildType.PROD)
        {
            // Only production builds reject unsupported parameter types; other builds pass
            // anything through to serialization.
            if (!ValidateExtrasDictionary(parameters))
                throw new ArgumentException("Parameters for event " + eventName + " are not valid.", "parameters");
        }

        if (parameters != null)
        {
            Dictionary<string, object> lowerCaseParams = new Dictionary<string, object>();
            foreach (var kvp in parameters)
            {
                // Keys that differ only by case collapse into one entry, and the later one in
                // enumeration order wins.
                lowerCaseParams[kvp.Key.ToLowerInvariant()] = kvp.Value;
            }

            parameters = lowerCaseParams;
        }

        if (eventName != null)
        {
            eventName = eventName.ToLowerInvariant();
        }
        Event ev = new Event
        {
            EventType = (int)eventType,
            Name = eventName,
            Parameters = parameters ?? new Dictionary<string, object>(),
            Priority = (int)priority
        };

        if (ev.Parameters.ContainsKey("time_override"))
        {
            // time_override must be a boxed long holding a Windows file time in UTC; any other
            // type makes the unboxing cast throw.
            DateTime time = DateTime.FromFileTimeUtc((long)ev.Parameters["time_override"]);
            // Converted to milliseconds since the Unix epoch, the same unit used for events
            // without an override.
            ev.Time = (long)(time - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
            // The override only moves the event time and is not sent as a parameter.
            ev.Parameters.Remove("time_override");
        }
        else
        {
            ev.Time = (long)(DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        lock (flushLock)
        {
            pendingBatch.Events.Add(ev);
        }

        if (IsVerbose)
        {
            Debug.Log("Tracking " + eventName + " batch has " + pendingBatch.Events.Count);
        }

        // Reaching the batch limit flushes immediately; before a device token exists Flush does
        // nothing, so events keep accumulating past the limit.
        if (pendingBatch.Events.Count >= MaxEventsInBatch)
        {
            Flush();
        }
    }

    private void TrackSystemEvent(string eventName, Dictionary<string, object> parameters = null)
    {
        TrackEvent(AnalyticsEventType.Game, eventName, AnalyticsEventPriority.High, parameters);
    }

    private bool isWarmStart = false;

    private static List<Type> supportedEventParamTypes = new List<Type>(new Type[] { typeof(bool),  typeof(int),  typeof(uint),  typeof(short),
        typeof(ushort),  typeof(long),  typeof(ulong),  typeof(string),  typeof(float),  typeof(double) });

    private BackgroundWork backgroundWork;

    private string PersistPendingBatch(EventBatch batch)
    {
        string bufferId = batchRepository.Persist(batch);
        if (IsVerbose)
        {
            backgroundWork.Log("Persisted " + batch.Events.Count + " events with id " + bufferId);
        }
        return bufferId;
    }

    private void DeletePersistedBatch(string id)
    {
        batchRepository.Delete(id);
        if (IsVerbose)
        {
            Debug.Log("Deleted buffer id [" + id + "]");
        }
    }

    private void FlushPersistedBatches()
    {
        isFlushing = true;
        backgroundWork.ScheduleBackgroundWork(() =>
        {
            // Every stored batch is posted again, each under its own id, so a successful post
            // deletes only that batch.
            foreach (string id in batchRepository.PersistedBatches)
            {
                if (IsVerbose)
                {
                    backgroundWork.Log("Flushing existing batch id [" + id + "]");
                }
                byte[] existingBatch = batchRepository.Get(id);
                // A batch that cannot be read is deleted so it is not retried on every resume.
                if (existingBatch == null)
                {
                    backgroundWork.LogWarning("Batch id [" + id + "] was corrupt - removing");
                    batchRepository.Delete(id);
                    continue;
                }

                backgroundWork.ExecuteInMainThread(() =>
                {
                    StartCoroutine(PostEventBuffer(existingBatch, id));
                });
            }
        },
                      () =>
                      {
                          // isFlushing is cleared when the background pass ends, which can happen
                          // before the posts it started have finished.
                          isFlushing = false;
                      }
        );
    }

    public void FlushOnMainThread()
    {
        if (pendingBatch.Events.Count > 0 && deviceToken != null)
        {
            StartCoroutine(FlushAndWait());
        }
        else
        {
            Debug.LogWarning("Request to flush analytics events on main thread but no events are enqueued or the device is not registered");
        }
    }

    public void Flush()
    {
        if (pendingBatch.Events.Count > 0 && deviceToken != null)
        {
            pendingBatch.DeviceToken = deviceToken;
            // Each flushed batch takes the next sequence number, so the sequence stays in step
            // with the batches sent in this session.
            pendingBatch.Sequence = batchSequence++;
            pendingBatch.Session = analyticsSession;

            EventBatch batchToSend;
            lock (flushLock)
            {
                // The batch is cloned and cleared inside the lock so that events tracked during
                // the background work land in the next batch and are not lost or sent twice.
                batchToSend = pendingBatch.Clone();
                pendingBatch.Events.Clear();
            }

            backgroundWork.ScheduleBackgroundWork(() =>
            {
                batchToSend.RemoveDuplicates();
                if (IsVerbose)
                {
                    String eventString = "Flushing " + batchToSend.Events.Count + " events...\n";
                    foreach (Event ev in batchToSend.Events)
                    {
                        eventString += "\tName [" + ev.Name + "] DupeIndex [" + ev.DupeIndex + "]\n";
                    }
                    eventString += "\tDevice Token: " + deviceToken;

                    backgroundWork.Log(eventString);
                }

                numEventsFlushed += batchToSend.Events.Count;
                // The batch is persisted before posting, so a failed or interrupted post can be
                // retried later from storage by FlushPersistedBatches.
                string id = PersistPendingBatch(batchToSend);
                byte[] payload = batchToSend.Serialize();

                backgroundWork.ExecuteInMainThread(() =>
                {
                    // Coroutines have to be started on the main thread, so the post is handed back
                    // from the background worker.
                    StartCoroutine(PostEventBuffer(payload, id));
                });
            }, null);
        }
    }

    public int NumBatchesPosted { get { return numBatchesPosted; } }
    public int NumEventsFlushed { get { return numEventsFlushed; } }
    public int NumPendingEvents { get { return pendingBatch.Events.Count; } }

    private IEnumerator PostEventBuffer(byte[] payload, string bufferId)
    {
        isPosting = true;
        bool isValid = true;
        // Empty or oversized payloads are dropped together with their persisted copy, because
        // posting them again would fail the same way.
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
            isPosting = false;
            yield break;
        }

        // When offline or forced offline, nothing is sent and the persisted batch is kept for a
        // later flush.
        if (!ForceOffline && Application.internetReachability != NetworkReachability.NotReachable)
        {
            int numTries = 0;
            bool shouldRetry = true;
            while (shouldRetry)
            {
                // The counter is checked before the attempt, so at most four POSTs are made before
                // the batch is deleted and abandoned.
                if (++numTries == 5)
                {
                    Debug.LogWarning("Failed multiple attempts to POST events - giving up");
                    if (bufferId != null)
                    {
                        DeletePersistedBatch(bufferId);
                    }
                    isPosting = false;
                    yield break;
                }

                if (numTries > 1)
                {
                    // A short pause of 0.25 s is taken before each retry, never before the first
                    // attempt.
                    yield return new WaitForSeconds(postErrorWaitPeriod);
                }

                if (IsVerbose)
                {
                    Debug.Log("POSTing batch...");
                }

                WWW request = new WWW("https://" + ApiKey + baseEventsUri, payload, titanHeaders);

                yield return request;

                if (!string.IsNullOrEmpty(request.error))
                {
                    // there was an error -- bail out
                    if (request.error.Contains("401 Unauthorized"))
                    {
                        shouldRetry = false;
                        Debug.LogError("Got Unauthorized from server, will not retry POST");
                    }
                    else if (request.error.Contains("400 Bad Request"))
                    {
                        Debug.LogError("Got Bad Request from server, will not retry POST");
                        shouldRetry = false;
                    }
                    else if (request.error.Contains("413"))
                    {
                        Debug.LogError("Got Entity Too Large from server. A batch was too large. Will not retry POST");
                        shouldRetry = false;
                    }
                    else if (request.error.Contains("504"))
                    {
                        Debug.LogError("Got Gateway Timeout from server. Assuming batch is too large and will not retry POST");
                        shouldRetry = false;
                    }
                    else
                    {
                        Debug.LogWarning("Unexpected error while POSTing analytics events: " + request.error);
                    }

                    if (!shouldRetry && bufferId != null)
                    {
                        DeletePersistedBatch(bufferId);
                    }
                }
                else
                {
                    if (IsVerbose)
                    {
                        int responseStatusCode = GetResponseStatusCode(request);
                        Debug.Log("POST complete with status " + responseStatusCode);
                    }

                    if (bufferId != null)
                    {
                        DeletePersistedBatch(bufferId);
                        if (IsVerbose)
                        {
                            Debug.Log("Deleted persistent batch " + bufferId);
                        }
                    }
                    ++numBatchesPosted;
                    shouldRetry = false;
                }
            }
        }
        else
        {
            if (IsVerbose)
            {
                Debug.Log("Not POSTing events on schedule: ForceOffline = " + ForceOffline);
            }
        }

        isPosting = false;
    }

    // Even if WWW sets an error, the response header may still be valid.
    private int GetResponseStatusCode(WWW response)
    {
        // Without the "NULL" status-line header, the code falls back to 500 when there is an error
        // and 200 when there is none.
        if (response.responseHeaders == null || !response.responseHeaders.ContainsKey("NULL"))
        {
            if (!string.IsNullOrEmpty(response.error))
            {
                Debug.LogWarning("WWW response has no status code with error [" + response.error + "]");
                return 500;
            }

            return 200;
        }
        else
        {
            // The status line has the form "HTTP/1.1 200 OK", so the second space-separated token
            // is the numeric code.
            string resp = response.responseHeaders["NULL"].Split(new System.Char[]{' '})[1];
            return System.Convert.ToInt32(resp);
        }
    }

    public static void Instantiate(GameObject host)
    {
        // The Android implementation is always the one attached. instance is looked up as the base
        // type, so this expects no other AnalyticsService on the host.
        Type analyticsImplType = typeof(AnalyticsServiceAndroid);
        host.AddComponent(analyticsImplType);
        instance = host.GetComponent<AnalyticsService>();
        instance.StartCoroutine(instance.Init());
    }

    // periodically check connectivity and log the change. This informs analytics of connectivity loss
    private IEnumerator HandleConnectivityChanges()
    {
        NetworkReachability previousReachability = Application.internetReachability;
        ReportNetworkState(previousReachability);
        while (true)
        {
            NetworkReachability currentReachability = Application.internetReachability;
            if (currentReachability != previousReachability)
            {
                // if we're restoring connectivity, flush
                if (previousReachability == NetworkReachability.NotReachable &&
                    currentReachability != NetworkReachability.NotReachable &&
                    deviceToken != null)
                {
                    Flush();
                }

                ReportNetworkState(currentReachability);
                previousReachability = currentReachability;
            }

            yield return new WaitForSeconds(10.0f);
        }
    }

    // update the device property on the backend about the current network connection type
    private void ReportNetworkState(NetworkReachability currentReachability)
    {
        string networkState = "none";
        if (currentReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            networkState = "cell";
        }
        else if (currentReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            networkState = "wifi";
        }

        SetDeviceProperty("sys.network_state", networkState);
    }

    // serialize an object array as a dictionary of pairs, e.g.:
    // new object[]{"first", 1, "second", 2} becomes {"first": 1, "second", 2}
    public static Dictionary<string, object> ToExtrasDictionary(params object[] parameters)
    {
        Dictionary<string, object> eventExtras = new Dictionary<string, object>();

        if (parameters == null)
        {
            string err = "Parameters cannot be null";
            Debug.LogWarning(err);
            if (BuildType == AnalyticsBuildType.PROD)
            {
                throw new ArgumentException(err, "parameters");
            }
        }
        else
        {
            for (int i = 0; i < parameters.Length; i += 2)
            {
                object key = parameters[i];
                // An odd-length list pairs the last key with null.
                object value = ((i + 1) == parameters.Length) ? null : parameters[i + 1];

                // In non-production builds a non-string key is skipped along with its value.
                if (!(key is string))
                {
                    string err = "Keys in parameter list must be string type";
                    Debug.LogWarning(err);
                    if (BuildType == AnalyticsBuildType.PROD)
                    {
                        throw new ArgumentException(err, "parameters");
                    }
                    continue;
                }

                eventExtras[(string)key] = value;
            }
        }

        return eventExtras;
    }

    /// <summary>
    /// Flushes and waits for analytics received to post to analytics server.
    /// This should only be used when transitioning between activities that will close the active Activity.
    /// </summary>
    /// 
    private IEnumerator FlushAndWait()
    {
        Debug.Log("Flushing analytics events on the main thread - this is not a normal action in production builds...");
        var origNumBatchesPosted = numBatchesPosted;
        // Unlike Flush, this runs entirely on the main thread and blocks the coroutine until the
        // post completes.
        EventBatch batchToSend = PrepareToSendPendingBatch();
        batchToSend.RemoveDuplicates();
        numEventsFlushed += batchToSend.Events.Count;
        String id = PersistPendingBatch(batchToSend);
        byte[] payload = batchToSend.Serialize();

        // Posts once; PostEventBuffer retries transient errors itself, and a batch kept while
        // offline stays persisted for a later flush.
        if (numBatchesPosted <= origNumBatchesPosted)
        {
            yield return StartCoroutine(PostEventBuffer(payload, id));
        }

        Debug.Log("Finished flushing analytics events on the main thread");
    }

    /// <summary>
    /// Manages the state of where the pendingbatch events live while flushing
    /// These guarantees, threads, counters, or events don't get messed up.
    /// </summary>
    /// 
    /// <returns>EventBatch</returns>
    private EventBatch PrepareToSendPendingBatch()
    {
        pendingBatch.DeviceToken = deviceToken;
        pendingBatch.Sequence = batchSequence++;
        pendingBatch.Session = analyticsSession;

        EventBatch batchToSend;
        lock (flushLock)
        {
            batchToSend = pendingBatch.Clone();
            pendingBatch.Events.Clear();
        }

        return batchToSend;
    }
}
}
