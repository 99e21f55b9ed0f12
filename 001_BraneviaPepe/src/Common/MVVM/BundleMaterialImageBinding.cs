/*
 * Writes a texture loaded from an asset bundle into a named property of the Image's material.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[BindingTypes(typeof(string))]
	[RequireComponent(typeof(Image))]
	public class BundleMaterialImageBinding : BaseBundleGraphicBinding<Texture>
	{
		public string MaterialTextureName;

		private Material _material;

		#region Constructors

		public BundleMaterialImageBinding() { }

		#endregion

		// PUBLIC / PROTECTED / PRIVATE METHODS

		protected override void SetAsset( [CanBeNull] Texture asset )
		{			
			// The first call replaces the shared material with a private copy, so setting the
			// texture changes only this Image; later calls reuse that copy.
			if (_material == null)
			{
				_material = Instantiate(GraphicContainer.material);
				GraphicContainer.material = _material;
			}
			_material.SetTexture(MaterialTextureName, asset);
		}
	}
}
