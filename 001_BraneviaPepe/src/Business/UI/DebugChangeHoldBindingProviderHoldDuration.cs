/*
 * A debug control for HoldBindingDataProvider.HoldDuration. The slider writes the duration
 * directly and updates the label. ManualSetRequiredAmount opens a number-pad keyboard, and Update
 * polls it and stores the parsed value clamped to the slider's range.
 */
using Branevia.Pepe.Business.UI.CustomBindings;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI
{
	public class DebugChangeHoldBindingProviderHoldDuration : MonoBehaviour
	{
		public HoldBindingDataProvider DataProvider;
		public Slider Slider;
		public Text ValueText;

		private TouchScreenKeyboard _keyboard;

		public void Awake()
		{
			// Shows -1 when no provider is assigned. Otherwise shows the duration in fixed-point
			// format.
			this.ValueText.text = this.DataProvider == null ? "-1" : this.DataProvider.HoldDuration.ToString("F");
		}

		public void OnSliderValueChanged(float value)
		{
			if (this.DataProvider != null)
			{
				DataProvider.HoldDuration = value;
				this.ValueText.text = value.ToString("F");
			}
		}

		public void ManualSetRequiredAmount()
		{
			if (this.DataProvider != null)
			{
				this._keyboard = TouchScreenKeyboard.Open(this.DataProvider.HoldDuration.ToString(), TouchScreenKeyboardType.NumberPad);
			}
		}

		private void Update()
		{
			if (this.DataProvider == null)
			{
				return;
			}
			// Only a keyboard reporting Done is read. Text that does not parse leaves the duration
			// unchanged.
			if (this._keyboard != null && this._keyboard.status == TouchScreenKeyboard.Status.Done)
			{
				float value;
				if (float.TryParse(this._keyboard.text, out value))
				{
					// Example: typing 12 with a slider range of 0–5 stores 5. The label text is
					// not updated on this path.
					this.DataProvider.HoldDuration = Mathf.Clamp(value, this.Slider.minValue, this.Slider.maxValue);
				}
			}
		}
	}
}
