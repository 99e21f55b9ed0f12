/*
 * Sets a bar's width at once by putting its RectTransform's right anchor at the bound float,
 * clamped to 0.08–1, with zero right offset. Values that are not boxed floats throw on unboxing.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    [RequireComponent(typeof(RectTransform))]
    public class CharProgressBarBinding : Binding
    {
        private RectTransform _rect;

        protected override void Awake()
        {
            _rect = GetComponent<RectTransform>();
            
            base.Awake();
        }
        
        protected override void SetValue(object val)
        {
            float value = Mathf.Clamp((float) val, 0.08f, 1f);
            
            _rect.anchorMax = new Vector2(value, _rect.anchorMax.y);
            _rect.offsetMax = new Vector2(0, _rect.offsetMax.y);
        }
    }
}
