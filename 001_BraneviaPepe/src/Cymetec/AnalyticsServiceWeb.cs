/*
 * Configures the web analytics service with a ten-second flush and an in-memory batch repository.
 * Registration reports platform "web" and a GUID client id that persists in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cymetec {
public class AnalyticsServiceWeb : AnalyticsService {

  public AnalyticsServiceWeb() { }

  protected override void Awake() {
    base.Awake();

    flushPeriodSeconds = 10;
  }

  protected override void CreateBatchRepository() {
    batchRepository = new VolatileMemoryBatchRepository();
  }

  protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties) {
    string key = null;
    // This PlayerPrefs key differs from those of the other services, so each service keeps its own
    // id.
    string kPrefsKey = "Cymetec.Analytics.Web.ClientGeneratedKey";
    if (PlayerPrefs.HasKey(kPrefsKey)) {
      key = PlayerPrefs.GetString(kPrefsKey);
    } else {
      key = System.Guid.NewGuid().ToString("N");
      PlayerPrefs.SetString(kPrefsKey, key);
    }

    registrationProperties["sys.platform"] = "web";
    registrationProperties["sys.client_generated_id"] = key;
    // Nothing is awaited, so the coroutine completes on its first step.
    yield break;
  }
}
}
