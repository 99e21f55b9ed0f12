/*
 * Applies a texture loaded from an asset bundle to a SetMeshMaterials component, using the default
 * colour set in the inspector.
 */
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Misc;

namespace Branevia.Pepe.Common.MVVM.Bindings.Campaign
{
	[BindingTypes(typeof(string)), RequireComponent(typeof(SetMeshMaterials))]
    public class BundleCampaignSetMeshMaterialsBinding : BaseBundleLoader<Texture2D>
	{
		[SerializeField, Header("Default Properties")] private Color _defaultColor;
		[SerializeField] private SetMeshMaterials _setMeshMaterials;

		#region Unity methods

		protected override void OnDisable()
		{
			base.OnDisable();

			// Disabling clears both texture and colour after the base class unloads the asset.
			SetMeshMaterials(null, Color.clear);
		}

		#endregion

		#region AssetBundle Loading

		protected override void OnAssetLoaded( [CanBeNull] Texture2D asset )
		{
			// A missing texture is paired with a clear colour, so nothing tinted is drawn while
			// loading or after a load that returns null.
			SetMeshMaterials(asset, asset == null ? Color.clear : _defaultColor);
		}

		#endregion

		#region Common Behaviour

		/// <summary>
		/// Sets mesh materials texture and color, then initializes the setmeshmaterials object
		/// </summary>
		private void SetMeshMaterials([CanBeNull] Texture texture, Color color)
		{
			_setMeshMaterials.SetTexture(texture);
			_setMeshMaterials.SetColor(color);
			_setMeshMaterials.Initialize(true);
		}
		#endregion
	}
}
