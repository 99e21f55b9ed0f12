/*
 * Stores named animation data, each a list of curves keyed by property name, as a Unity asset, and
 * finds entries by name. GetAnimation and GetCurve both keep a name-to-index cache that is checked
 * against the current list before it is used. Edits to the public lists therefore never return a
 * wrong entry. On a stale or missing cache entry they fall back to a linear ordinal scan and cache
 * what they find. CustomAnimationCurve samples its curve with the time wrapped into the curve's
 * length, so callers may pass times past the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterPostprocessor.Components
{
    [Serializable]
    public class CustomAnimationDataHolder : ScriptableObject
    {
        public List<CustomAnimationData> CustomAnimation;

        /// <summary>
        /// Cache of clip name to list index. Unity does not serialize dictionaries, so it starts
        /// empty for each loaded instance and fills on demand.
        /// </summary>
        private readonly Dictionary<string, int> _animationIndexMap;

        private CustomAnimationDataHolder()
        {
            _animationIndexMap = new Dictionary<string, int>();
            CustomAnimation = new List<CustomAnimationData>();
        }
        
        public CustomAnimationData GetAnimation(string animationClipName)
        {
            // The cached index is trusted only while it is in range and the entry there still has
            // the same name. A cached -1 fails this check, so a missing name is scanned for again
            // on every call and is found once it has been added.
            if (_animationIndexMap.TryGetValue(animationClipName, out int index)
                && index >= 0 && index < CustomAnimation.Count && string.Equals(CustomAnimation[index].Name,
                    animationClipName, StringComparison.Ordinal))
            {
                return CustomAnimation[index];
            }

            for (int i = 0; i < CustomAnimation.Count; i++)
            {
                if (!string.Equals(CustomAnimation[i].Name, animationClipName, StringComparison.Ordinal))
                {
                    continue;
                }
                
                _animationIndexMap[animationClipName] = i;
                return CustomAnimation[i];
            }

            _animationIndexMap[animationClipName] = -1;
            return null;
        }

        [Serializable]
        public class CustomAnimationCurve
        {
            private bool _initialized;

            public float TotalTime { get; private set; }

            public string PropertyName;
            public AnimationCurve Curve;

            public CustomAnimationCurve(string propertyName, AnimationCurve animationCurve)
            {
                PropertyName = propertyName;
                Curve = animationCurve;
            }

            public float Evaluate(float time)
            {
                if (!_initialized)
                {
                    // TotalTime is the time of the last key, read once on the first call. The
                    // curve must have at least one key, and key edits made after that call do not
                    // change it.
                    TotalTime = Curve[Curve.length - 1].time;

                    _initialized = true;
                }

                // Wraps time into one curve length. With TotalTime 2 and time 5, multi is 2 and
                // the curve is sampled at 1. With time -0.5, multi is -1 and it is sampled at 1.5.
                var multi = Mathf.FloorToInt(time / TotalTime);
                var animationTime = time - TotalTime * multi;
                
                return Curve.Evaluate(animationTime);
            }
        }
        
        [Serializable]
        public class CustomAnimationData
        {
            public string Name;
            public List<CustomAnimationCurve> Curves;

            private readonly Dictionary<string, int> _curveIndexMap;

            private CustomAnimationData()
            {
                 _curveIndexMap = new Dictionary<string, int>(StringComparer.Ordinal); // GC optimized, does not use CultureInfo
            }
            
            /// <summary>
            /// Chains to the private constructor so the curve index cache exists before any lookup.
            /// </summary>
            public CustomAnimationData(string name) : this()
            {
                Name = name;
                Curves = new List<CustomAnimationCurve>();
            }

            public CustomAnimationCurve GetCurve(string propertyName)
            {
                // Same validated-cache lookup as GetAnimation, keyed by PropertyName with ordinal,
                // case-sensitive comparison.
                if (_curveIndexMap.TryGetValue(propertyName, out int index)
                    && index >= 0 && index < Curves.Count && string.Equals(Curves[index].PropertyName,
                        propertyName, StringComparison.Ordinal))
                {
                    return Curves[index];
                }

                for (int i = 0; i < Curves.Count; i++)
                {
                    if (!string.Equals(Curves[i].PropertyName, propertyName, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    
                    _curveIndexMap[propertyName] = i;
                    return Curves[i];
                }

                _curveIndexMap[propertyName] = -1;
                return null;
            }
        }
    }
}
