/*
 * Loads the scene at build index 1 from Start, which carries the IgnoreBenchmark attribute.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cymetec.Benchmarker
{
    public class BenchmarkPreloader : MonoBehaviour
    {
        [IgnoreBenchmark]
        void Start()
        {
            SceneManager.LoadScene(1);
        }
    }
}
