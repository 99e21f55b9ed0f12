/*
 * Turns per-frame eye values, stored as a JSON user property of an imported model, into animation
 * curves on the new clip. Process reads the "eyeAnimation" property and deserializes it into
 * EyeUVAnimation. It then shifts every key so the earliest lands at time zero, converts frame keys
 * to seconds, and writes eight curves, one per eye parameter, bound with an empty path to
 * EyeAnimationComponent. If the property is missing or empty, only a warning is logged and the
 * clip is left unchanged.
 */
using UnityEngine;
using Branevia.Pepe.Common.FbxPropertyCollector;
using System;
using Branevia.Pepe.Common.CharacterPostprocessor.Components;

namespace Branevia.Pepe.Common.CharacterPostprocessor.Steps
{
    [Serializable]
    public class EyeUVAnimation
    {
        public EyeUVData[] eyeData;
    }

    [Serializable]
    public class EyeUVData
    {
        /// <summary>
        /// Treated by EyeUVStep as a frame number in the source timeline; it need not start at
        /// zero.
        /// </summary>
        public float key;

        public float rightEyeScale;
        public float rightEyeOffsetX;
        public float rightEyeOffsetY;
        public float rightEyeLid;

        public float leftEyeScale;
        public float leftEyeOffsetX;
        public float leftEyeOffsetY;
        public float leftEyeLid;
    }

    public class EyeUVStep : Assets.source.Common.CharacterPostprocessor.Steps.BaseProcessorStep, IFBXPostProcessorStep
    {
        void IFBXPostProcessorStep.Process(GameObject obj, FBXUserPropertyCollection propertyCollection, AnimationClip oldClip, AnimationClip newClip)
        {
            string eyeAnimationJson = propertyCollection.GetProperty("eyeAnimation");

            if (string.IsNullOrEmpty(eyeAnimationJson))
            {
                Util.DebugLog.Warning("Couldn't find head animation Json in provided collection.");
                return;
            }

            EyeUVAnimation eyeAnimation = JsonUtility.FromJson<EyeUVAnimation>(eyeAnimationJson);

            AnimationCurve eyeScaleRCurve = new AnimationCurve();
            AnimationCurve eyeOffsetXRCurve = new AnimationCurve();
            AnimationCurve eyeOffsetYRCurve = new AnimationCurve();
            AnimationCurve eyeLidRCurve = new AnimationCurve();
            AnimationCurve eyeScaleLCurve = new AnimationCurve();
            AnimationCurve eyeOffsetXLCurve = new AnimationCurve();
            AnimationCurve eyeOffsetYLCurve = new AnimationCurve();
            AnimationCurve eyeLidLCurve = new AnimationCurve();

            // The earliest key across all samples is found in a first pass so the second pass can
            // rebase every key; with no samples it stays infinite and no keys are added.
            float minTime = float.PositiveInfinity;

            for (int i = 0; i < eyeAnimation.eyeData.Length; ++i)
            {
                minTime = Mathf.Min(minTime, eyeAnimation.eyeData[i].key);
            }

            for (int i = 0; i < eyeAnimation.eyeData.Length; ++i)
            {
                EyeUVData data = eyeAnimation.eyeData[i];
                // Worked example: key 60 with minTime 12, on a 2 s clip at 24 fps, gives
                // normalizedTime 48, maxTime 48, correctedTime 1 and time 2 s, the last frame
                // kept. In effect, time is normalizedTime divided by the frame rate.
                float normalizedTime = data.key - minTime;
                float maxTime = newClip.length * newClip.frameRate;
                float correctedTime = (normalizedTime) / maxTime;
                float time = correctedTime * newClip.length;

                // Samples are read in array order, and the loop ends at the first one past the
                // clip end, so samples after it are not read.
                if (correctedTime > 1)
                    break;

                eyeLidRCurve.AddKey(time, data.rightEyeLid);

                eyeScaleRCurve.AddKey(time, data.rightEyeScale);

                eyeOffsetXRCurve.AddKey(time, data.rightEyeOffsetX);

                eyeOffsetYRCurve.AddKey(time, data.rightEyeOffsetY);

                eyeLidLCurve.AddKey(time, data.leftEyeLid);

                eyeScaleLCurve.AddKey(time, data.leftEyeScale);

                eyeOffsetXLCurve.AddKey(time, data.leftEyeOffsetX);

                eyeOffsetYLCurve.AddKey(time, data.leftEyeOffsetY);

            }

            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_rightEyeScale", eyeScaleRCurve);
            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_rightEyeOffsetX", eyeOffsetXRCurve);
            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_rightEyeOffsetY", eyeOffsetYRCurve);
            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_rightEyeLid", eyeLidRCurve);

            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_leftEyeScale", eyeScaleLCurve);
            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_leftEyeOffsetX", eyeOffsetXLCurve);
            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_leftEyeOffsetY", eyeOffsetYLCurve);
            newClip.SetCurve(string.Empty, typeof(EyeAnimationComponent), "_leftEyeLid", eyeLidLCurve);
        }
    }
}
