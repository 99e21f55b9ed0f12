/*
 * Lazily created singleton MonoBehaviour: reading Instance makes sure one exists, building a
 * GameObject carrying the component on first use and keeping it across scene loads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Cymetec.Ralvira
{
    public class RalviraRecorder : MonoBehaviour
    {
        private static RalviraRecorder _instance;

        public static RalviraRecorder Instance
        {
            get
            {
                EnsureSingletonInstance();
                return _instance;
            }
        }

        public static void EnsureSingletonInstance()
        {
            // Unity's overloaded == also reports a destroyed component as null, so a fresh
            // recorder is created in that case as well.
            if (_instance == null)
            {

                // Automatically add a GameObject to the scene to use RalviraRecorder
                var go = new GameObject("Ralvira Recorder", typeof(RalviraRecorder));
                _instance = go.GetComponent<RalviraRecorder>();
                DontDestroyOnLoad(_instance.gameObject);
            }
        }
    }
}
