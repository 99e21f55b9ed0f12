/*
 * Static holder with a public, writable version string for the benchmarker namespace.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace Cymetec.Benchmarker
{
    public static class Benchmarker
    {
        public static string Version = "1.1.0";

    }
}
