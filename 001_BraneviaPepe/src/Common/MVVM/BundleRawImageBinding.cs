using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	/// <summary>
	/// Loads a Texture2D asset from an AssetBundle and sets it to a RawImage component
	/// </summary>
	[RequireComponent( typeof( RawImage ) )]
	public class BundleRawImageBinding : BaseBundleImageBinding<RawImage>
	{
		#region Constructors

		public BundleRawImageBinding() { }

		#endregion



		// PUBLIC / PROTECTED / PRIVATE METHODS

		#region Common behaviour

		protected override void SetTexture( Texture2D texture )
		{
			// Null clears the texture on unload.
			_imageComponent.texture = texture;
		}

		#endregion
	}
}
