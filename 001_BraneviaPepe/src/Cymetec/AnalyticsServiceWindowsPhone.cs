/*
 * Uses the analytics base class unchanged, with no overrides at all.
 */
using UnityEngine;

namespace Cymetec {
public class AnalyticsServiceWindowsPhone : AnalyticsService {
  public AnalyticsServiceWindowsPhone() {
  }
}
}
