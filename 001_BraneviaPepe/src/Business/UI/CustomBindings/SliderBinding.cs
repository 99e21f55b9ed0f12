/*
 * Binds a Slider in two ways. In float mode the property holds a normalized 0–1 value. In min-max
 * mode a SliderMinMaxValue sets the range and the raw value. User changes are written back to the
 * bound property through onValueChanged.
 */
using System;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
	[RequireComponent(typeof(Slider))]
	public class SliderBinding : Binding
	{
		[Header("If true, Binding Property should be a SliderMinMaxValue type, otherwise Binding Property should be a float")]
		[SerializeField]
		private bool _isSliderMinMaxValue;

		private Slider _slider;

		protected override void Awake()
		{
			this._slider = GetComponent<Slider>();
			// Registered in Awake so every slider change, from the user or from SetValue, writes
			// back to the property.
			this._slider.onValueChanged.AddListener(this.OnValueChanged);
			base.Awake();
		}

		private void OnValueChanged(float value)
		{
			BindingInfo bindingInfo = this.GetPropertyBindingByName();

			if (this._isSliderMinMaxValue)
			{
				ViewModel.PropertyBinding<SliderMinMaxValue> sliderBinding = (ViewModel.PropertyBinding<SliderMinMaxValue>)bindingInfo.PropertyBindingInstance;
				// Keeps the stored Min and Max and replaces only the raw slider value.
				sliderBinding.Value = new SliderMinMaxValue(sliderBinding.Value.Min, sliderBinding.Value.Max, value);
			} else
			{
				ViewModel.PropertyBinding<float> sliderBinding = (ViewModel.PropertyBinding<float>)bindingInfo.PropertyBindingInstance;
				// Stores the normalized position, not the raw value, to match what SetValue
				// expects.
				sliderBinding.Value = this._slider.normalizedValue;
			}
		}

		protected override void SetValue(object val)
		{
			if (!this._isSliderMinMaxValue)
			{
				// The value must be a boxed float. Example: 1.5 clamps to 1 and moves the handle
				// to the maximum.
				float newVal = Mathf.Clamp((float) val, 0f, 1f);
				this._slider.normalizedValue = newVal;
			} else
			{
				SliderMinMaxValue minMaxVal = (SliderMinMaxValue)val;
				this._slider.minValue = minMaxVal.Min;
				this._slider.maxValue = minMaxVal.Max;
				// Setting Slider.value raises onValueChanged when the value changes, which writes
				// it back through OnValueChanged.
				this._slider.value = minMaxVal.SliderValue;
			}
		}
	}

	/// <summary>
	/// A slider range together with its current raw value.
	/// </summary>
	[Serializable]
	public struct SliderMinMaxValue
	{
		public float Min { get; set; }
		public float Max { get; set; }
		public float SliderValue { get; set; }

		public SliderMinMaxValue(float min, float max, float value)
			: this()
		{
			this.Min = min;
			this.Max = max;
			this.SliderValue = value;
		}
	}
}
