/*
 * Picks the Image sprite from a serialized array, either by the bound int index or by matching the
 * bound string against sprite names.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[RequireComponent(typeof(Image))]
	[Attributes.BindingTypes(typeof(string), typeof(int))]
	public class IndexBasedImageSourceBinding : Binding
	{
		[SerializeField]
		Sprite[] _sources;
		Image _image;
		[SerializeField]
		private bool _ignoreCase = true;

		protected override void Awake()
		{
			_image = GetComponent<Image>();
			base.Awake();
		}

		protected override void SetValue(object val)
		{
			if (_image != null && _sources != null)
			{
				if (val is string)
				{
					string selected = (string)val;
					StringComparison comparisonMethod = _ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
					for (int i = 0; i < _sources.Length; i++)
					{
						var source = _sources[i];
						// The first sprite whose name matches wins; if none matches, the sprite is
						// unchanged.
						if (source != null && source.name.Equals(selected, comparisonMethod))
						{
							_image.sprite = source;
							break;
						}
					}
				}
				else
				{
					// Any non-string value is unboxed as an int; out-of-range indexes and empty
					// slots are ignored.
					int selectedIdx = (int)val;
					if (selectedIdx > -1 && selectedIdx < _sources.Length && _sources[selectedIdx] != null)
						_image.sprite = _sources[selectedIdx];
				}
			}
		}
	}
}
