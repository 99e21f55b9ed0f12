/*
 * Binding that drives the required Slider: each bound value is cast to float, clamped to 0..1 and
 * written as the slider's normalized value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[RequireComponent(typeof(Slider))]
	public class SliderBinding : Binding
	{
		private Slider _slider;

		public SliderBinding() { }

		protected override void Awake()
		{
			_slider = GetComponent<Slider>();
			base.Awake();
		}

		protected override void SetValue(object val)
		{
			// The cast unboxes, so the value must be a boxed float, or the cast throws; 1.3
			// becomes 1 and -0.2 becomes 0.
			float normalized = Mathf.Clamp((float)val, 0.0f, 1.0f);
			_slider.normalizedValue = normalized;
		}
	}
}
