/*
 * Provides one shared instance, created by the static constructor and reached through Instance;
 * the private constructor blocks other instances.
 */
using System;

namespace Cymetec {
	public class SPBenchmarker {
		private static SPBenchmarker instance;

		private DateTime startTime;
		private DateTime previousMilestoneTime;
		private string previousMilestoneName;

		static SPBenchmarker() {
			instance = new SPBenchmarker();
		}

		private SPBenchmarker() {
		}

		public static SPBenchmarker Instance {
			get {
				return instance;
			}
		}

		public void MarkMilestone(string name) {
		}
	}
}
