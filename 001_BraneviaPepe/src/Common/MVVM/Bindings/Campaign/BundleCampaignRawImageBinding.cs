/*
 * Shows a texture loaded from an asset bundle on a RawImage, and clears it when the component is
 * disabled.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace Branevia.Pepe.Common.MVVM.Bindings.Campaign
{
	/// <summary>
	/// Loads a Texture2D asset from an AssetBundle and sets it to a RawImage component
	/// </summary>
	[BindingTypes(typeof(string)), RequireComponent(typeof(RawImage))]
	public class BundleCampaignRawImageBinding : BaseBundleLoader<Texture2D>
	{
		[SerializeField, Header("Dependencies")] private RawImage _rawImage;
		[SerializeField] private bool _transparentDuringLoad = true;

		#region Unity methods

		protected override void OnDisable()
		{
			base.OnDisable();

			_rawImage.texture = null;
		}

		#endregion

		#region AssetBundle Loading

		protected override void OnAssetLoaded( [CanBeNull] Texture2D asset )
		{
			if (_transparentDuringLoad)
			{
				var color = _rawImage.color;
				// A null asset, such as the reset sent before a load, makes the image fully
				// transparent instead of showing it blank.
				color.a = asset == null ? 0 : 1;
				_rawImage.color = color;
			}
			_rawImage.texture = asset;
		}

		#endregion
	}
}
