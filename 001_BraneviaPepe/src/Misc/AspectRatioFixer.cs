/*
 * On enable, or when UpdateRect is called, narrows a RectTransform by Margin once the camera
 * aspect reaches AspectRatioToChangeBorders. Below the threshold it changes nothing and does not
 * restore the width.
 */
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    public class AspectRatioFixer : MonoBehaviour
    {
        public Camera TargetCamera;
        public float Margin;
        public RectTransform TargetRectToFix;
        public float AspectRatioToChangeBorders = 2.6f;

        private bool _hasOriginalSizeDelta;
        private Vector2 _originalSizeDelta;

        private void OnEnable()
        {
            UpdateRect();
        }

        public void UpdateRect()
        {
            if (TargetCamera != null)
            {
                if (TargetCamera.aspect >= AspectRatioToChangeBorders)
                {
                    // The width is captured once, so repeated calls do not shrink it further:
                    // sizeDelta (100, 50) with Margin 20 always becomes (80, 50).
                    if (!_hasOriginalSizeDelta)
                    {
                        _originalSizeDelta = TargetRectToFix.sizeDelta;
                        _hasOriginalSizeDelta = true;
                    }
                    TargetRectToFix.sizeDelta = new Vector2(_originalSizeDelta.x - Margin, _originalSizeDelta.y);
                }
            }
        }
    }
}
