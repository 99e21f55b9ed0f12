/*
 * Base for bindings that colour an alliance flag mesh with a palette of three ramp textures. Awake
 * gives each instance its own copy of the configured material and adds the mesh-material component
 * to the set that is disabled while the loading wheel shows. SetPalette writes the palette
 * textures into that copy and pushes it to the component.
 */
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Misc;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	[RequireComponent(typeof(SetMeshMaterials))]
	public abstract class BaseAllianceFlagBinding : BaseLoadingWheelBinding
	{
		[SerializeField] private Material _material;
		[SerializeField] protected string _RTextureVar = "_RampR";
		[SerializeField] protected string _GTextureVar = "_RampG";
		[SerializeField] protected string _BTextureVar = "_RampB";
		[SerializeField, Range(0.001f, 1f)] private float _loadingWheelLocalScale = 0.01f;

		protected Material _materialClone;
		protected SetMeshMaterials _setMeshMaterialsComponent;

		protected override Vector3 LoadingWheelLocalScale
		{
			get
			{
				// The inspector value scales all three axes; for example, 0.01 gives a wheel at
				// one hundredth of its size.
				return Vector3.one * this._loadingWheelLocalScale;
			}
		}

		protected override void Awake()
		{
			_setMeshMaterialsComponent = GetComponent<SetMeshMaterials>();
			if (_monoBehavioursToHideWithLoadingWheel != null)
			{
				// Contains avoids a duplicate entry when the component is already listed in the
				// inspector.
				if (!_monoBehavioursToHideWithLoadingWheel.Contains(_setMeshMaterialsComponent))
				{
					_monoBehavioursToHideWithLoadingWheel.Add(_setMeshMaterialsComponent);
				}
			}

			if (!_materialClone)
			{
				_materialClone = UnityEngine.Object.Instantiate(_material);
			}
			base.Awake();
		}

		protected void SetPalette( AllianceFlagPaletteSO allianceFlagPaletteSO )
		{
			// A null palette leaves the current material untouched.
			if( allianceFlagPaletteSO == null ) return;

			_materialClone.SetTexture( _RTextureVar, allianceFlagPaletteSO.RampRTexture );
			_materialClone.SetTexture( _GTextureVar, allianceFlagPaletteSO.RampGTexture );
			_materialClone.SetTexture( _BTextureVar, allianceFlagPaletteSO.RampBTexture );

			_setMeshMaterialsComponent.SetMaterial( _materialClone );

			// If component is active, deactivates and reactivates to reAwake and apply the material
			if( _setMeshMaterialsComponent.enabled )
			{
				_setMeshMaterialsComponent.enabled = false;
				_setMeshMaterialsComponent.enabled = true;
			}
		}
	}
}
