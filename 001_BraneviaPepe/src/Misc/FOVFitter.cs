/*
 * On Awake or from the context menu, rescales the camera's vertical field of view by desired over
 * current aspect. For aspects of 2.1 or more, it first adds SumWhenAspectRatioWider.
 */
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    [RequireComponent(typeof(Camera))]
    public class FOVFitter : MonoBehaviour
    {
        public float DesiredAspectRatio = 16f / 9f;
        public float SumWhenAspectRatioWider = 0.7f;

        void Awake()
        {
            DoFOVMath();
        }

        [ContextMenu("DoFOVMath")]
        private void DoFOVMath()
        {
            var targetCamera = GetComponent<Camera>();
            var finalFOV = targetCamera.fieldOfView;

            var currentAspectRatio = (float)targetCamera.pixelWidth / targetCamera.pixelHeight;

            if (currentAspectRatio >= 2.1f)
            {
                finalFOV += SumWhenAspectRatioWider;
            }
            // Example: FOV 60 at 4:3 becomes 60 × 1.778 / 1.333 = 80. The method reads the current
            // FOV, so running it again compounds the change.
            targetCamera.fieldOfView = (finalFOV * DesiredAspectRatio) / currentAspectRatio;
        }
    }
}
