/*
 * Replaces a Dropdown's options with a copy of the bound strings; values that are not a string
 * sequence leave the options unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[RequireComponent(typeof(Dropdown))]
	[Attributes.BindingTypes(typeof(IEnumerable<string>))]
	public class DropDownContentBinding : Binding
	{
		Dropdown _dropdown;

		protected override void Awake()
		{
			_dropdown = GetComponent<Dropdown>();
			base.Awake();
		}

		protected override void SetValue(object val)
		{
			var options = val as IEnumerable<string>;
			if (options != null)
			{
				_dropdown.ClearOptions();
				_dropdown.AddOptions(new List<string>(options));
			}
		}
	}
}
