/*
 * Configures the analytics service with a ten-second flush and an in-memory batch repository.
 * Registration reports platform "WINDOWS_STORE" with a GUID client id, which is created once and
 * then reused from PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cymetec {
public class AnalyticsServiceWindowsStore : AnalyticsService {

  public AnalyticsServiceWindowsStore() {
  }

  protected override void Awake() {
    base.Awake();

    flushPeriodSeconds = 10;
  }

  protected override void CreateBatchRepository() {
    batchRepository = new VolatileMemoryBatchRepository();
  }

  protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties) {
    string key = null;
    // This key is separate from the Default and Web keys, so the stored id is not shared with
    // them.
    string kPrefsKey = "Cymetec.Analytics.Wsa.ClientGeneratedKey";
    if (PlayerPrefs.HasKey(kPrefsKey)) {
      key = PlayerPrefs.GetString(kPrefsKey);
    } else {
      key = System.Guid.NewGuid().ToString("N");
      PlayerPrefs.SetString(kPrefsKey, key);
    }

    registrationProperties["sys.platform"] = "WINDOWS_STORE";
    registrationProperties["sys.client_generated_id"] = key;
    yield break;
  }
}
}
