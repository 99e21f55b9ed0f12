/*
 * Shows a count of stars. For an int value n, the first n child Images get the active sprite and
 * the rest get the inactive one. Values that are not ints are ignored.
 */
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
	public class StarImageBinding : Binding
	{
		private Image[] images;

		[SerializeField]
		private Sprite _activeSprite;

		[SerializeField]
		private Sprite _deactiveSprite;

		protected override void Awake()
		{
			this.images = this.GetComponentsInChildren<Image>();
			base.Awake();
		}

		protected override void SetValue(object val)
		{
			if (val is int)
			{
				for (int i = 0; i < this.images.Length; i++)
				{
					// Example: 5 images and value 3 make indexes 0–2 active and 3–4 inactive. The
					// order follows GetComponentsInChildren, including this object's own Image if
					// it has one.
					this.images[i].sprite = (i < (int)val) ? this._activeSprite : this._deactiveSprite;
				}
			}
		}
	}
}
