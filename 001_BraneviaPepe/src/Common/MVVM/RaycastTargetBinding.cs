/*
 * Uses a bound bool to switch raycast hits on a Graphic and interactability on a Selectable, both
 * inverted when _inverse is set. Values that aren't bool are ignored.
 */
using System;
using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[BindingTypes(typeof(bool))]
	public class RaycastTargetBinding : Binding
	{
		[SerializeField] [UsedImplicitly] private bool _inverse;
		
		private Graphic _graphic;

		protected override void SetValue(object val)
		{
			if (!(val is bool))
			{
				return;
			}
			
			// The Graphic is looked up once and cached, while the Selectable is looked up on every
			// call.
			if (_graphic == null)
			{
				_graphic = GetComponent<Graphic>();
			}

			if (_graphic != null)
			{
				bool enabled = Convert.ToBoolean(val);
				// This acts as XOR: true stays true with _inverse off and becomes false with it
				// on.
				_graphic.raycastTarget = enabled != _inverse;
			}

			var selectable = this.GetComponent<Selectable>();
			if (selectable != null)
			{
				var interactable = Convert.ToBoolean(val);
				selectable.interactable = _inverse ? !interactable : interactable;
			}
		}
	}
}
