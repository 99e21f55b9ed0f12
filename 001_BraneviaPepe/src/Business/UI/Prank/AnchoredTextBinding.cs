/*
 * Positions a label at the end of an image's fill. On each value it moves this RectTransform to
 * the fill edge plus a fixed offset, ignoring the bound value itself.
 */
using Branevia.Pepe.Common.MVVM.Bindings;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Prank
{
    public class AnchoredTextBinding : TextBinding
    {

        public Image fillImage;

        RectTransform thisTransform;
        RectTransform fillTransform;

        public Vector2 offset;

        protected override void Awake()
        {
            if (fillImage == null)
            {
                Debug.LogWarning("Binding has no Image component to operate on - will be ignored", this);
            }
            else
            {
                thisTransform = transform as RectTransform;
                RectTransform parent = fillImage.transform as RectTransform;
                fillTransform = parent;
            }
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if (fillImage != null)
            {
                thisTransform.anchoredPosition = GetValueMsgPos() + offset;
            }
        }

        public Vector2 GetValueMsgPos()
        {
            // Example: a 200-wide image at fillAmount 0.25 puts the label at x 50 and y equal to
            // the image's height; a NaN result falls back to 0.
            float barPosX = (fillImage.transform as RectTransform).rect.width * fillImage.fillAmount;
            barPosX = float.IsNaN(barPosX) ? 0 : barPosX;
            return new Vector2(barPosX, fillTransform.rect.height);
        }
    }
}
