using System;

using UnityEngine;
using System.Collections.Generic;
using System.Text;

public static class NativeInfo
{
    private const int APP_VERSION_MAX_LENGTH = 32;
    private const int APP_BUILD_NUMBER_MAX_LENGTH = 32;
    private const int DEVICE_BRAND_MAX_LENGTH = 32;
    private const int DEVICE_MANUFACTURER_MAX_LENGTH = 32;
    private const int DEVICE_MODEL_MAX_LENGTH = 64;
    private const int PACKAGE_NAME_MAX_LENGTH = 64;
    private const int LOCALE_MAX_LENGTH = 32;
    private const int OPEN_GL_ES_VERSION_MAX_LENGTH = 64;
    
    private const string ANI_UNITY_PLAYER_JAVA_CLASS = "com.unity3d.player.UnityPlayer";
    private const string ANI_JAVA_CLASS = "com.cymetec.unity.AndroidNativeInfo";
    private const string ANI_GENERATE_NATIVE_SESSION_PROPERTIES = "generateNativeSessionProperties";
    private const string ANI_CURRENT_ACTIVITY = "currentActivity";
    
    private static void GenerateNativeSessionProperties()
    {
        try
        {
            using (AndroidJavaClass cls_androidNativeInfo = new AndroidJavaClass(ANI_JAVA_CLASS))
            {
                using (AndroidJavaClass cls_unityPlayer = new AndroidJavaClass(ANI_UNITY_PLAYER_JAVA_CLASS))
                {
                    AndroidJavaObject aj_activity = cls_unityPlayer.GetStatic<AndroidJavaObject>(ANI_CURRENT_ACTIVITY);
                    Debug.LogWarning("Calling generateNativeSessionProperties");
                    cls_androidNativeInfo.CallStatic(ANI_GENERATE_NATIVE_SESSION_PROPERTIES, aj_activity);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("NativeInfo: Failed to GenerateNativeSessionProperties with exception: " + e.ToString());
        }
    }
    private static NativeSessionProperties _nativeSessionPropertiesCache = null;
    private static NativeSessionProperties NativeSessionPropertiesCache
    {
        get
        {
            if (_nativeSessionPropertiesCache == null)
            {
                GenerateNativeSessionProperties();
                _nativeSessionPropertiesCache = new NativeSessionProperties();
            }
            return _nativeSessionPropertiesCache;
        }
    }

    public static string GetAppVersion(bool escapeUrl = true)
    {
        return Application.version;
    }

    public static string GetAppBuildNumber(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(APP_VERSION_MAX_LENGTH);
        sb.Append(NativeSessionPropertiesCache.AppBuildNumber == null ? "0" : NativeSessionPropertiesCache.AppBuildNumber);
        string ret = sb.ToString();
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }
    
    public static string GetDeviceBrand(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(DEVICE_BRAND_MAX_LENGTH);
        sb.Append(NativeSessionPropertiesCache.DeviceBrand == null ? "unknown" : NativeSessionPropertiesCache.DeviceBrand);
        string ret = sb.ToString().ToLowerInvariant();
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }
    
    public static string GetDeviceManufacturer(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(DEVICE_MANUFACTURER_MAX_LENGTH);
        sb.Append(NativeSessionPropertiesCache.DeviceManufacturer == null ? "unknown" : NativeSessionPropertiesCache.DeviceManufacturer);
        string ret = sb.ToString();
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }

    public static string GetPackageName(bool escapeUrl = true)
    {
        return Application.identifier;
    }

    public static string GetLocale(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(LOCALE_MAX_LENGTH);
        sb.Append(NativeSessionPropertiesCache.Locale == null ? "unknown" : NativeSessionPropertiesCache.Locale);
        string ret = sb.ToString();
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }

    public static string GetDeviceCarrier(bool escapeUrl = true)
    {
        string ret = NativeSessionPropertiesCache.DeviceCarrier == null ? "unknown" : NativeSessionPropertiesCache.DeviceCarrier;
        ret = ret.ToLowerInvariant();
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }

    public static bool GetPushNotificationsEnabled()
    {
        return true;
    }

    public static bool? IsRooted()
    {
        return NativeSessionPropertiesCache.IsRooted;
    }

    public static string GetOpenGLESVersion(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(OPEN_GL_ES_VERSION_MAX_LENGTH);
        sb.Append(NativeSessionPropertiesCache.OpenGLVersion == null ? "unknown" : NativeSessionPropertiesCache.OpenGLVersion);
        string ret = sb.ToString().ToLowerInvariant();
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
        
    }

    public static string GetIdForVendor(bool escapeUrl = true)
    {
        string vendorId = GetEditorValue("VendorId");

        return escapeUrl ? WWW.EscapeURL(vendorId) : vendorId;
    }

    public static string GetAdId(bool escapeUrl = true)
    {
        string adId = GetEditorValue("AdId");

        return escapeUrl ? WWW.EscapeURL(adId) : adId;
    }

    private static string GetEditorValue(string name)
    {
        string value = null;

        string vendorKey = "Cymetec.Editor." + name;

        if (PlayerPrefs.HasKey(vendorKey))
        {
            value = PlayerPrefs.GetString(vendorKey);
        }
        else
        {
            value = System.Guid.NewGuid().ToString();
            PlayerPrefs.SetString(vendorKey, value);
        }

        return value;
    }

    public static string GetIMEI(bool escapeUrl = true)
    {
        string ret = "unknown";
        ret = NativeSessionPropertiesCache.DeviceId == null ? "unknown" : NativeSessionPropertiesCache.DeviceId;
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }

    public static string GetSerialNumber(bool escapeUrl = true)
    {
        string ret = "unknown";
        ret = NativeSessionPropertiesCache.SerialNumber == null ? "unknown" : NativeSessionPropertiesCache.SerialNumber;
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }

    public static string GetAndroidID(bool escapeUrl = true)
    {
        string ret = "unknown";
        ret = NativeSessionPropertiesCache.AndroidId == null ? "unknown" : NativeSessionPropertiesCache.AndroidId;
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }
    
    public static string GetDeviceModel(bool escapeUrl = true)
    {
        string model = SystemInfo.deviceModel.ToLowerInvariant().Replace(' ', '_'); // we may want to remove space in device model string (for External id format)
        model = model.Replace(',', '_'); // replace commas since Amazon models have commas
        return escapeUrl ? WWW.EscapeURL(model) : model;
    }

    public static string GetNativeDeviceModel(bool escapeUrl = true)
    {
        StringBuilder sb = new StringBuilder(DEVICE_MODEL_MAX_LENGTH);
        sb.Append(NativeSessionPropertiesCache.DeviceModel == null ? "unknown" : NativeSessionPropertiesCache.DeviceModel);
        string ret = sb.ToString();
        return escapeUrl ? WWW.EscapeURL(ret) : ret;
    }

    public static string GetSystemLanguage(bool escapeUrl = true)
    {
        string language = Application.systemLanguage.ToString().ToLowerInvariant();
        return escapeUrl ? WWW.EscapeURL(language) : language;
    }
    
    public static string GetMacAddress(bool colonDelimited = true)
    {
        string macAddress = "unknown";
        macAddress = NativeSessionPropertiesCache.MacAddress == null ? "unknown" : NativeSessionPropertiesCache.MacAddress;
        return macAddress;
    }
    
    public static string GetOSName(bool escapeUrl = true)
    {
        string os = string.Empty;

#if UNITY_IOS || UNITY_IPHONE
        os = "ios";
#elif UNITY_ANDROID
        os = "android";
#elif UNITY_AMAZON
        os = "android";
#elif UNITY_WSA || UNITY_WP8
        os = "windows";		        
#else
        os = Application.platform.ToString().ToLowerInvariant();
#endif
        return escapeUrl ? WWW.EscapeURL(os) : os;
    }
    
    public static string GetOSVersion(bool escapeUrl = true)
    {
        string version = SystemInfo.operatingSystem;
        string[] versionSplits = version.Split(new string[] { "OS" }, System.StringSplitOptions.RemoveEmptyEntries);
        version = versionSplits[versionSplits.Length - 1].ToLowerInvariant().Replace(" ", string.Empty);
        return escapeUrl ? WWW.EscapeURL(version) : version;
    }
    
    public static string GetOSVersionShort(bool escapeUrl = true)
    {
        string os = SystemInfo.operatingSystem;
        string[] osParts = os.Split(new string[] { "OS" }, System.StringSplitOptions.RemoveEmptyEntries);
        osParts = osParts[Math.Min(1, osParts.Length - 1)].Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
        return escapeUrl ? WWW.EscapeURL(osParts[0]) : osParts[0];
    }
    
    public static string GetPlatform() 
    {
#if UNITY_IOS || UNITY_IPHONE || UNITY_TVOS
        return "ios";
#elif UNITY_ANDROID || UNITY_AMAZON
        return "android";
#elif UNITY_WSA || UNITY_WP8
        return "windows";
#else
        return Application.platform.ToString().ToLowerInvariant();
#endif
    }

    public static string GetStore()
    {
#if UNITY_IOS || UNITY_IPHONE || UNITY_TVOS
        return "itunes";
#elif UNITY_ANDROID
        return "google";
#elif UNITY_AMAZON
        return "amazon";
#endif
        return string.Empty;
    }

    public static Cymetec.Store GetTitanStore()
    {
        string umbrellaStore = NativeInfo.GetStore();
        return umbrellaStore == "itunes" ? Cymetec.Store.Apple : (umbrellaStore == "amazon" ? Cymetec.Store.Amazon : Cymetec.Store.Google);
    }

    public static float GetBatteryLevel()
    {
        return SystemInfo.batteryLevel;
    }

    public static Dictionary<string, string > GetInfoDictionary(bool escapeUrl = true, bool macAddressWithColons = true)
    {
        Dictionary<string, string > info = new Dictionary<string, string >();

        info["app_version"] = NativeInfo.GetAppVersion(escapeUrl);
        info["device_brand"] = NativeInfo.GetDeviceBrand(escapeUrl);
        info["device_model"] = NativeInfo.GetDeviceModel(escapeUrl);
        info["device_manufacturer"] = NativeInfo.GetDeviceManufacturer(escapeUrl);
        info["native_device_model"] = NativeInfo.GetNativeDeviceModel(escapeUrl);
        info["is_rooted"] = NativeInfo.IsRooted().ToString();
        info["language"] = NativeInfo.GetSystemLanguage(escapeUrl);
        info["mac_address"] = NativeInfo.GetMacAddress(macAddressWithColons);
        info["os"] = NativeInfo.GetOSName(escapeUrl);
        info["os_version"] = NativeInfo.GetOSVersion(escapeUrl);
        info["package_name"] = NativeInfo.GetPackageName(escapeUrl);
        info["platform"] = NativeInfo.GetPlatform();

        string imei = NativeInfo.GetIMEI(escapeUrl);
        if( !string.IsNullOrEmpty( imei ) )
        {
            info["imei"] = imei;
        }

        info["serial"] = NativeInfo.GetSerialNumber(escapeUrl);
        info["device_id"] = NativeInfo.GetAndroidID(escapeUrl);
        info["device_carrier"] = NativeInfo.GetDeviceCarrier(escapeUrl);
        info["store"] = NativeInfo.GetStore();


        return info;
    }


    public static void LogNativeInfo(bool escapeUrl = true, bool macAddressWithColons = true)
    {
        Debug.Log(
            "NativeInfo: " + NativeSessionPropertiesCache.ToString() + 
            String.Format(", App Version={0}, Device Model={1}, System Language={2}, OS Name={3}, OS Version={4}, OS Version Shortened={5}, Package Name={6}, Platform={7}, Store={8}, Device UID={9}, Push Notifications={10}",
                GetAppVersion(), GetDeviceModel(), GetSystemLanguage(), GetOSName(), GetOSVersion(), GetOSVersionShort(), GetPackageName(), GetPlatform(), GetStore(), GetAndroidID(), GetPushNotificationsEnabled())
            );
    }
}
