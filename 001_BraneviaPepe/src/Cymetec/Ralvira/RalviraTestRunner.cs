using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Cymetec.Ralvira
{
    /// <summary>
    /// Holds the test to run and raises the static pass/fail events.
    /// </summary>
    public class RalviraTestRunner : MonoBehaviour
    {
        /// <summary>
        /// Set these properties on a gameobject with a RalviraTestRunner in order to configure the test.
        /// Alternatively, you could do it by querying the properties for the local device and set this gameObject appropriately
        /// </summary>
        [SerializeField] private RalviraTest _test;

        /// <summary>
        /// Static events: handlers stay subscribed across scenes until they are removed.
        /// </summary>
        public static event Action<RalviraTest, RalviraCommand, int> OnTestFailure;
        public static event Action<RalviraTest> OnTestSuccess;

        /// <summary>
        /// Do not use directly. RalviraRecorder uses this to synthesize button clicks when it is replaying. Otherwise,
        /// this method will generally have no effect as it is marked with a special attribute that will exclude the calls
        /// from production builds of the Unity client.
        /// </summary>
        [System.Diagnostics.Conditional("RALVIRA")]
        public static void NotifyObjectClicked(GameObject ob)
        {
        }
    }
}
