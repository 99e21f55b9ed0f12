/*
 * Marker attribute with no data, placeable on methods and classes.
 */
using System;
using UnityEngine;

namespace Cymetec.Benchmarker
{
    [AttributeUsage(
        AttributeTargets.Method |
        AttributeTargets.Class)]
    public class IgnoreBenchmarkAttribute : Attribute
    {
    }
}
