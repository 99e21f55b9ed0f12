using UnityEngine;

namespace Branevia.Pepe.Misc
{
    public class AspectRatioFixer : MonoBehaviour
    {
        public Camera TargetCamera;
        public float Margin;
        public RectTransform TargetRectToFix;
        public float AspectRatioToChangeBorders = 2.6f;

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
                    TargetRectToFix.sizeDelta = new Vector2(TargetRectToFix.sizeDelta.x - Margin, TargetRectToFix.sizeDelta.y);
                }
            }
        }
    }
}
