/*
 * Invokes its command after a pointer has been held for the hold time, counted in unscaled time. A
 * HoldBindingDataProvider, when assigned, overrides the inspector's values. When the hold fires,
 * ClickBindings on the same object are disabled so the press doesn't also count as a click.
 * Release re-enables them a frame later and, after a completed hold, may invoke again and forward
 * to a ReleaseBinding. While a tutorial step is active, no press starts, the timer pauses and
 * release invokes nothing.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.MVVM;
using Branevia.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
	[RequireComponent(typeof(Selectable))]
	public class HoldBinding : CommandBinding, IPointerDownHandler, IPointerUpHandler
	{
		public float HoldTime = 1.2f;
		public bool AlsoInvokeOnRelease;

		[Header("Overrides binding's values")]
		public HoldBindingDataProvider HoldBindingDataProvider;
		
		private bool _holding;
		private float _currentHoldTime;
		private ClickBinding[] _clickBindings;
		private bool _triggered;

		private bool GetAlsoInvokeOnRelease()
		{
			return HoldBindingDataProvider == null ? AlsoInvokeOnRelease : HoldBindingDataProvider.AlsoInvokeOnRelease;
		}

		private float GetHoldTime()
		{
			return HoldBindingDataProvider == null ? HoldTime : HoldBindingDataProvider.HoldDuration;
		}

		protected override void Awake()
		{
			base.Awake();

			// Cached once, so ClickBindings added later are not toggled.
			_clickBindings = GetComponents<ClickBinding>();
		}

		private void EnableClickBindings(bool enabledState)
		{
			for (int i = 0; i < _clickBindings.Length; ++i)
			{
				_clickBindings[i].enabled = enabledState;
			}
		}

		public void OnPointerDown(PointerEventData evt)
		{
			if (TutorialManagerV2.Instance.StepActive) return;
			
			_currentHoldTime = 0;
			_holding = true;
			_triggered = false;
		}

		public void OnPointerUp(PointerEventData evt)
		{
			bool stepActive = TutorialManagerV2.Instance.StepActive;
			
			// Release only acts after the hold has fired; a short press just resets the state.
			if (_triggered && !stepActive)
			{
				if (GetAlsoInvokeOnRelease())
				{
					Invoke();
				}

				ReleaseBinding releaseBinding = GetComponent<ReleaseBinding>();
				if (releaseBinding != null)
				{
					releaseBinding.OnPointerUp();
				}
			}
			
			_holding = false;
			_triggered = false;
			_currentHoldTime = 0;
			
			EventProxy.InvokeNextFrame(() =>
			{
				//this is done to maintain the pressed state until the behaviour of the ViewModelButton does it's things
				//mainly setting the normal transition state
				evt.selectedObject = null;
                EnableClickBindings(true);
			});
		}

		private void Update()
		{
			if (TutorialManagerV2.Instance.StepActive) return;
			
			if (_holding)
			{
				_currentHoldTime += Time.unscaledDeltaTime;
				if (_currentHoldTime >= GetHoldTime())
				{
					// Clearing _holding makes the command fire once per press.
					_holding = false;
					_triggered = true;
					
					EnableClickBindings(false);
					
					Invoke();
				}
			}
		}
	}
}
