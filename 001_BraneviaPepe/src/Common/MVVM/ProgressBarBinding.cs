/*
 * Turns a bound number into a bar length, either as a raw sizeDelta width or as the right anchor's
 * fraction of the parent.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Branevia.Pepe.Common.MVVM
{
    [RequireComponent(typeof(RectTransform))]
    public class ProgressBarBinding : Binding
    {
        private RectTransform _rectTransform;
        [FormerlySerializedAs("_widthBased")]
        public bool WidthBased;
        public float MinValue;

        protected override void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            // Convert.ToSingle turns null into 0. The result is clamped only from below: -0.1 with
            // MinValue 0.05 becomes 0.05.
            var percentValue = Convert.ToSingle(val);
            percentValue = Mathf.Max(MinValue, percentValue);

            if (WidthBased)
            {
                _rectTransform.sizeDelta = new Vector2(percentValue, _rectTransform.sizeDelta.y);
            }
            else
            {
                // For example, 0.4 places the right anchor at 40% of the parent's width.
                _rectTransform.anchorMax = new Vector2(percentValue, _rectTransform.anchorMax.y);
            }
        }
    }
}
