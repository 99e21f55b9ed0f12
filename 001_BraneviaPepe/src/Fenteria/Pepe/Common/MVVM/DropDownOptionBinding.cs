/*
 * Binds a Dropdown's selected index both ways: bound values set the index, and a select event
 * sends the index back when it changed.
 */
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fenteria.Pepe.Common.MVVM
{
	[RequireComponent(typeof(Dropdown))]
	public class DropDownOptionBinding : GetSetBinding, ISelectHandler
	{
		int _value;
		Dropdown _dropdown;

		protected override void Awake()
		{
			_dropdown = GetComponent<Dropdown>();
			base.Awake();
		}

		protected override void SetValue(object val)
		{
			// Null selects index 0.
			_value = (int?)val ?? 0;
			_dropdown.value = _value;
		}

		public void OnSelect(BaseEventData eventData)
		{
			// The index is sent only when it differs from the last value set or sent.
			if (_value != _dropdown.value)
			{
				_value = _dropdown.value;
				SendValue(_dropdown.value);
			}
		}
	}
}
