/*
 * Forwards a MeshMaterialInfo to the SetMeshMaterials component on the same object, pushing only
 * its non-null mesh, texture and material and then re-initializing that component.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Misc;
using UnityEngine;
using UnityEngine.Assertions;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  [RequireComponent(typeof(SetMeshMaterials))]
  [BindingTypes(new[] { typeof(MeshMaterialInfo)})]
  public class SetMeshMaterialBinding : Binding
  {
    [SerializeField]
    private bool _refreshSetMeshMaterialsAfterInitialize;

    protected SetMeshMaterials _meshMaterial;

    /// <inheritdoc/>
    protected override void SetValue(object val)
    {
      // A value of another type makes this cast throw; null is skipped and nothing changes.
      var meshMaterial = (MeshMaterialInfo)val;
      if (meshMaterial != null)
      {
        SetMeshMaterial(meshMaterial);
      }
    }

    protected virtual void SetMeshMaterial(MeshMaterialInfo meshMaterial)
    {
      // Looked up on first use; RequireComponent keeps the component on the object.
      if (_meshMaterial == null)
      {
        _meshMaterial = GetComponent<SetMeshMaterials>();
      }

      if (meshMaterial.Mesh != null)
      {
        _meshMaterial.SetMesh(meshMaterial.Mesh);
      }

      if (meshMaterial.Texture != null)
      {
        _meshMaterial.SetTexture(meshMaterial.Texture);
      }

      if (meshMaterial.Material != null)
      {
        _meshMaterial.SetMaterial(meshMaterial.Material);
      }

      _meshMaterial.Initialize(true);

      if (_refreshSetMeshMaterialsAfterInitialize)
      {
        // Toggling enabled off and on makes Unity run the component's OnDisable and OnEnable, so
        // it refreshes with the new parts.
        _meshMaterial.enabled = false;
        _meshMaterial.enabled = true;
      }
    }
  }

  /// <summary>
  /// Mesh, material and texture infomartion
  /// </summary>
  [System.Serializable]
  public class MeshMaterialInfo
  {
    public Mesh Mesh;
    public Material Material;
    public Texture Texture;
    public Color Color;
  }
}
