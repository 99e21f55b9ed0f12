/*
 * Converts a JSON list of keyed head names, stored as the "headAnimation" user property, into a
 * stepped integer curve on the new clip that selects a head on HeadAnimationComponentV2. Each
 * distinct name gets an index in the order it first appears. Each frame becomes a key holding its
 * name's index, at its rebased time in seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Common.CharacterPostprocessor.Components;
using Branevia.Pepe.Common.FbxPropertyCollector;
using System;
using Branevia.Util;

namespace Branevia.Pepe.Common.CharacterPostprocessor.Steps
{
    [Serializable]
    public class HeadVisibilityAnimation
    {
        public HeadVisibilityFrame[] headData;
    }

    [Serializable]
    public class HeadVisibilityFrame
    {
        public float key;
        public string value;
    }

    public class HeadVisibilityStep : Assets.source.Common.CharacterPostprocessor.Steps.BaseProcessorStep, IFBXPostProcessorStep
    {
        private void NewProc(GameObject obj, FBXUserPropertyCollection propertyCollection, AnimationClip oldClip, AnimationClip newClip)
        {
            string headAnimationJson = propertyCollection.GetProperty("headAnimation");

            if (string.IsNullOrEmpty(headAnimationJson))
            {
                DebugLog.Warning("Couldn't find head animation Json in provided collection.");
                return;
            }

            HeadVisibilityAnimation headAnimation = JsonUtility.FromJson<HeadVisibilityAnimation>(headAnimationJson);

            List<string> headArray = new List<string>();
            // Builds the name table: for names A, B, A, C the indices are A 0, B 1, C 2.
            foreach (HeadVisibilityFrame frame in headAnimation.headData)
            {
                if (!headArray.Contains(frame.value))
                {
                    headArray.Add(frame.value);
                }
            }

            float minTime = float.PositiveInfinity;

            for (int i = 0; i < headAnimation.headData.Length; ++i)
            {
                minTime = Mathf.Min(minTime, headAnimation.headData[i].key);
            }

            AnimationCurve indexCurve = new AnimationCurve();
            foreach (HeadVisibilityFrame frame in headAnimation.headData)
            {
                // The frame limit here is compared against the key minus minTime, matching
                // the time computation below.
                if (frame.key - minTime > newClip.length * newClip.frameRate)
                    continue;

                int index = headArray.IndexOf(frame.value);

                var animationKey = new Keyframe();
                // Rebased frame converted to seconds: key 30 with minTime 6 at 24 fps gives 1 s.
                // Frames past the clip end are skipped with continue, so later in-range frames are
                // still keyed.
                animationKey.time = (frame.key - minTime) / newClip.frameRate;
                animationKey.value = index;
                // Infinite tangents make the curve hold each index until the next key instead of
                // blending between head indices.
                animationKey.outTangent = float.PositiveInfinity;
                animationKey.inTangent = float.PositiveInfinity;

                indexCurve.AddKey(animationKey);
            }

            // The empty path binds the curve to the component on the object that plays the clip.
            newClip.SetCurve(string.Empty, typeof(HeadAnimationComponentV2), "head", indexCurve);
        }

        void IFBXPostProcessorStep.Process(GameObject obj, FBXUserPropertyCollection propertyCollection, AnimationClip oldClip, AnimationClip newClip)
        {
            NewProc(obj, propertyCollection, oldClip, newClip);
        }
    }
}
