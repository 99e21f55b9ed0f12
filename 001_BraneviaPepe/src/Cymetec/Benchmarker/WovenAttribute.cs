/*
 * Marker attribute with no members, placeable only on assemblies.
 */
using System;

namespace Cymetec.Benchmarker
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class WovenAttribute : Attribute
    {
    }
}
