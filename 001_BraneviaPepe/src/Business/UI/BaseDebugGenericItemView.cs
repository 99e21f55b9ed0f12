using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI
{
	/// <summary>
	/// Base class for a DebugMenu element in the UI
	/// Contains three main parts : a text, a slider and a request button
	/// </summary>
	public abstract class BaseDebugGenericItemView : MonoBehaviour
	{
		/// <summary>
		/// Main text to display.
		/// </summary>
		public Text LabelText;

		/// <summary>
		/// Displays the currently selected slider value
		/// </summary>
		public Text RequestButtonText;

		public RawImage Preview;


		protected Toggle _toggle;
		protected Slider _slider;
		protected TouchScreenKeyboard keyboard;
		public virtual string Id { get; protected set; }
		public virtual int Amount { get; protected set; }

		public void Filter(string filter)
		{
			// The Id match is case-sensitive. The label fallback ignores case.
			bool show = string.IsNullOrEmpty(filter) || Id.Contains(filter);
			if (!show && LabelText.text != null)
			{
				show = string.IsNullOrEmpty(filter) || LabelText.text.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0;
			}

			gameObject.SetActive(show);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		[UsedImplicitly]
		private void Update()
		{
			// Polled each frame because the keyboard reports completion only through its status. A
			// failed parse, such as empty text, leaves val at 0, so that amount is applied.
			if (!(keyboard is null) && keyboard.status == TouchScreenKeyboard.Status.Done)
			{
				int val;
				int.TryParse(keyboard.text, out val);

				UpdateDesiredAmount(val);
				// Cleared so one finished input is applied only once.
				keyboard = null;
			}
		}

		public void UpdateText()
		{
			// Truncates the float slider value, so 3.7 becomes 3.
			int val = (int)_slider.value;
			OnSliderValueChanged(val);
			RequestButtonText.text = val.ToString();
		}

		private void SetupSlider(bool isEnabled, int minRange, int maxRange, int desiredAmount)
		{
			// Cached after the first lookup. Without a slider, setup does nothing.
			if (_slider == null)
			{
				_slider = GetComponentInChildren<Slider>();
				if (_slider == null)
				{
					return;
				}
			}
			_slider.gameObject.SetActive(isEnabled);
			_slider.maxValue = maxRange;
			_slider.minValue = minRange;
			_slider.value = desiredAmount;
		}

		private void SetupCheckbox(bool active)
		{
			_toggle = GetComponentInChildren<Toggle>();
			if (_toggle)
			{
				_toggle.gameObject.SetActive(active);
			}
		}

		protected void Initialize(bool sliderActive, bool checkboxActive, int minRange, int maxRange, int desiredAmount)
		{
			SetupSlider(sliderActive, minRange, maxRange, desiredAmount);
			SetupCheckbox(checkboxActive);
		}

		private void UpdateDesiredAmount(int amount)
		{
			Debug.Log("Setting desired amount to " + amount);

			// Regardless of what position it is at, we want it to be all the way at the left
			// We want it all the way left so that we can increase without error throwing!
			_slider.value = _slider.minValue;

			// If our value is out of bounds, set the bounds to said value
			if (amount > _slider.maxValue)
			{
				// Bounds widen to fit a typed value. With a range of 0..100, typing 250 makes the
				// max 250.
				_slider.maxValue = amount;
			}
			if (amount < _slider.minValue)
			{
				_slider.minValue = amount;
			}

			// And finally set at the right value
			_slider.value = amount;

			// call this at the end so our slider's handle will be at the right position
			UpdateText();
		}

		public void CheckboxClick()
		{
			if (_toggle)
			{
				// Static flag, so the last toggled entry decides for all entries.
				SkipPopup.SkipPopups = _toggle.isOn;
			}
		}

		public void ManualSetRequiredAmount()
		{
			keyboard = TouchScreenKeyboard.Open(Amount.ToString(), TouchScreenKeyboardType.NumberPad);
		}

		protected virtual void OnSliderValueChanged(int value)
		{
			Amount = value;
		}
	}
}
