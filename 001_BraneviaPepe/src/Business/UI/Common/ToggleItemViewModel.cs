/*
 * Abstract base for view models backed by a ManualFeedbackToggle. It uses the serialized toggle,
 * or else one fetched from this object and cached. Subclasses read and set selection and
 * interactability through it.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Common
{
	public abstract class ToggleItemViewModel : Pepe.Common.MVVM.ViewModel
	{
		[SerializeField]
		private ManualFeedbackToggle _toggle;
		private ManualFeedbackToggle _cachedToggle;

		protected ToggleItemViewModel() { }

		private ManualFeedbackToggle _manualToggle => _toggle ?? _cachedToggle ?? (_cachedToggle = GetComponent<ManualFeedbackToggle>());
		
		protected bool Interactable
		{
			get { return _manualToggle.IsInteractable(); }
			set { _manualToggle.interactable = value; }
		}

		protected bool IsSelected
		{
			get { return _manualToggle.isOn; }
		}

		protected bool IsAnyTogglesOn
		{
			get { return _manualToggle.group != null && _manualToggle.group.AnyTogglesOn(); }
		}

		public virtual void OnSelect()
		{
			// Needs the toggle to be in a group; every toggle in it is switched off before this
			// one is switched on.
			_manualToggle.group.SetAllTogglesOff();
			_manualToggle.isOn = true;
		}

		protected void Select()
		{
			_manualToggle.isOn = true;
		}

		protected void Deselect()
		{
			_manualToggle.isOn = false;
		}
	}
}
