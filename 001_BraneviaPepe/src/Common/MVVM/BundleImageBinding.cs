using Branevia.Pepe.Common.Util;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	/// <summary>
	/// Loads a Texture2D asset from an AssetBundle and sets it to an Image component
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class BundleImageBinding : BaseBundleImageBinding<Image>
	{
		#region Constructors

		public BundleImageBinding() { }

		#endregion



		// PUBLIC / PROTECTED / PRIVATE METHODS

		protected override void SetTexture( Texture2D texture )
		{
			// A new sprite is created on every texture change; null handling is left to
			// SpriteHelper.
			_imageComponent.sprite = SpriteHelper.CreateSprite( texture );
		}
	}
}
