/*
 * Asset type, creatable from the editor's create menu, that serializes a private list of strings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec.Benchmarker
{
    [CreateAssetMenu]
    public class BenchmarkerSettings : ScriptableObject
    {
        [SerializeField]
        List<string> _jobsToIgnore;
    }
}
