/*
 * Makes a list of toggles mutually exclusive, so turning one on turns the others off. On enable,
 * if a default toggle is set, only that toggle is switched on. Listeners are attached after that,
 * so the initial assignments do not reach OnToggleValueChanged. Disabling removes every runtime
 * listener from each toggle, including ones added elsewhere.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Common
{
	public class ClickBasedToggleSelector : MonoBehaviour
	{
		[SerializeField]
		private List<Toggle> _togglesList;

		[SerializeField]
		private Toggle _defaultToggleSelection;

		private void OnEnable()
		{
			if(_defaultToggleSelection != null)
			{
				var count = _togglesList.Count;
				for (var i = 0; i < count; i++)
				{
					var item = _togglesList[i];
					item.isOn = item == _defaultToggleSelection;
				}
			}

			AddListeners();
		}

		private void OnDisable()
		{
			RemoveListeners();
		}

		private void AddListeners()
		{
			var count = _togglesList.Count;
			for (var i = 0; i < count; i++)
			{
				var toggle = _togglesList[i];
				// The toggle variable is declared inside the loop, so each lambda captures its own
				// toggle.
				toggle.onValueChanged.AddListener((value) =>
					{
						OnToggleValueChanged(value, toggle);							
					}
				);
			}
		}

		private void RemoveListeners()
		{
			var count = _togglesList.Count;
			for (var i = 0; i < count; i++)
			{
				var toggle = _togglesList[i];
				// RemoveAllListeners clears runtime listeners only. Persistent listeners set in
				// the inspector stay.
				toggle.onValueChanged.RemoveAllListeners();
			}
		}

		private void OnToggleValueChanged(bool value, Toggle toggleObj)
		{
			// Switching the others off raises their handlers with false, and those handlers change
			// nothing, so the cascade stops after one level.
			var count = _togglesList.Count;
			for (var i = 0; i < count; i++)
			{
				if(value && toggleObj != _togglesList[i])
				{
					// Switching a toggle on turns all the others off; switching one off changes
					// nothing else.
					_togglesList[i].isOn = false;
				}
			}
		}
	}
}
