/*
 * Supplies the Android behavior of the analytics base class: an AndroidEventBatchRepository for
 * storing batches, device properties read through NativeInfo, and registration properties.
 * TrackStandardProperties sends each identifier as a device property only when it differs from the
 * copy cached in PlayerPrefs under the "Cymetec.Analytics." prefix, then updates that copy, so
 * unchanged values are not resent on later launches. PopulateRegistrationProperties is a coroutine
 * that fills the dictionary it is given. It may wait up to about ten seconds for the Google Play
 * advertising id before it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cymetec {
public class AnalyticsServiceAndroid : AnalyticsService {
  public AnalyticsServiceAndroid() {
  }

  protected override void Awake() {
    base.Awake();
  }

  protected override void CreateBatchRepository() {
    batchRepository = new AndroidEventBatchRepository();
  }

  protected override void TrackStandardProperties() {
    base.TrackStandardProperties();

    const string analyticsKeyPrefix = "Cymetec.Analytics.";
    string imei = NativeInfo.GetIMEI(false);
    // An empty IMEI is skipped, so an empty reading never replaces a stored one. The identifiers
    // below have no such check, so any value that differs from the cached string is sent and
    // cached.
    if (!string.IsNullOrEmpty(imei) && imei != PlayerPrefs.GetString(analyticsKeyPrefix + "sys.imei")) {
      SetDeviceProperty("sys.imei", imei);
      PlayerPrefs.SetString(analyticsKeyPrefix + "sys.imei", imei);
    }

    string serialNumber = NativeInfo.GetSerialNumber(false);
    if (serialNumber != PlayerPrefs.GetString(analyticsKeyPrefix + "sys.serial")) {
      SetDeviceProperty("sys.serial", serialNumber);
      PlayerPrefs.SetString(analyticsKeyPrefix + "sys.serial", serialNumber);
    }

    string androidId = NativeInfo.GetAndroidID(false);
    if (androidId != PlayerPrefs.GetString(analyticsKeyPrefix + "sys.android_id")) {
      SetDeviceProperty("sys.android_id", androidId);
      PlayerPrefs.SetString(analyticsKeyPrefix + "sys.android_id", androidId);
    }

    string macAddress = NativeInfo.GetMacAddress(false);
    if (macAddress != PlayerPrefs.GetString(analyticsKeyPrefix + "sys.mac_address")) {
      SetDeviceProperty("sys.mac_address", macAddress);
      PlayerPrefs.SetString(analyticsKeyPrefix + "sys.mac_address", macAddress);
    }

    // This is the Android version code
    string appBuildNumber = NativeInfo.GetAppBuildNumber(false);
    // The raw string is what gets cached and compared. The property is sent as an int when it
    // parses, so "42" is sent as 42, while a value like "1.0b" is sent as a string.
    if (appBuildNumber != PlayerPrefs.GetString(analyticsKeyPrefix + "sys.android_version_code")) {
      int intVersionCode = 0;
      if (int.TryParse(appBuildNumber, out intVersionCode)) {
        SetDeviceProperty("sys.android_version_code", intVersionCode);
      } else {
        SetDeviceProperty("sys.android_version_code", appBuildNumber);
      }
      PlayerPrefs.SetString(analyticsKeyPrefix + "sys.android_version_code", appBuildNumber);
    }
  }

  protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties) {

    string imei = NativeInfo.GetIMEI(false);
    if (!string.IsNullOrEmpty(imei)) {
      registrationProperties["sys.imei"] = imei;
    }

    registrationProperties["sys.serial"] = NativeInfo.GetSerialNumber(false);
    registrationProperties["sys.android_id"] = NativeInfo.GetAndroidID(false);
    registrationProperties["sys.mac_address"] = NativeInfo.GetMacAddress(false);
    registrationProperties["sys.store"] = "Google";

    // Polls once per frame until the platform reports an ad id. The timeout uses Time.time, so it
    // is measured in scaled game time from this point.
    float fetchStart = Time.time;
    while (string.IsNullOrEmpty(CymetecPlatform.Instance.GooglePlayAdId)) {
      yield return null;
      if (Time.time - fetchStart > 10) {
        Debug.LogWarning("Timeout waiting for Google Play Ad Id");
        break;
      }
    }

    // After a timeout the id may still be empty. The value "none" is also left out, so the
    // property is added only for a real id.
    if (!string.IsNullOrEmpty(CymetecPlatform.Instance.GooglePlayAdId) && CymetecPlatform.Instance.GooglePlayAdId != "none") {
      registrationProperties["sys.google_advertising_id"] = CymetecPlatform.Instance.GooglePlayAdId;
    }

    registrationProperties["sys.platform"] = "android";
  }
}
}
