/*
 * Configures the analytics base class with a ten-second flush period and an in-memory batch
 * repository. Registration properties come from a client-generated id that persists in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cymetec {
public class AnalyticsServiceDefault : AnalyticsService {

  public AnalyticsServiceDefault() {
  }

  protected override void Awake() {
    base.Awake();
    // This is set after base.Awake, so it overrides any period the base assigned.
    flushPeriodSeconds = 10;
  }

  protected override void CreateBatchRepository() {
    batchRepository = new VolatileMemoryBatchRepository();
  }

  protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties) {
    string key = null;
    string kPrefsKey = "Cymetec.Analytics.Default.ClientGeneratedKey";
    if (PlayerPrefs.HasKey(kPrefsKey)) {
      key = PlayerPrefs.GetString(kPrefsKey);
    } else {
      // The id is a GUID in "N" format: 32 hex digits with no hyphens. It is created once and read
      // back from PlayerPrefs on later runs.
      key = System.Guid.NewGuid().ToString("N");
      PlayerPrefs.SetString(kPrefsKey, key);
    }

    // The platform is WINDOWS inside the editor and LINUX in every other player, whatever the host
    // OS.
    if (Application.isEditor) {
      registrationProperties["sys.platform"] = "WINDOWS";
    } else {
      registrationProperties["sys.platform"] = "LINUX";
    }
    registrationProperties["sys.client_generated_id"] = key;
    yield break;
  }
}
}
