using System;
using UnityEngine;

namespace Branevia.Pepe.Common.Util.Attributes
{
    /// <summary>
    /// The bounds an inspector keeps a MinMaxRangeData field within.
    /// </summary>
    public class MinMaxRangeAttribute : PropertyAttribute
    {
        public readonly float MinLimit;
        public readonly float MaxLimit;

        public MinMaxRangeAttribute(float minLimit, float maxLimit)
        {
            MinLimit = minLimit;
            MaxLimit = maxLimit;
        }
    }

    /// <summary>
    /// A range of values, from Min to Max.
    /// </summary>
    [Serializable]
    public struct MinMaxRangeData
    {
        public float Min;
        public float Max;

        public MinMaxRangeData(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
