/*
 * Uses the bound value to pick an EvoMaterialInfo from IndexedSource and, depending on Flags,
 * pushes its material, its texture and a mesh from IndexedMeshSource into the sibling
 * SetMeshMaterials, then reinitializes that component. The value is first turned into an
 * Indexed2DValue. The mesh is looked up with MeshId as X and the value's Y, so one Y selects
 * matching material and mesh entries.
 */
using System;
using Branevia.Attributes;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Misc;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(Indexed2DValue), typeof(int))]
    [RequireComponent(typeof(SetMeshMaterials))]
    public class IndexedSetMeshMaterialBinding : Binding
    {
        public EvoMaterialInfoDataSource IndexedSource;

        public IndexedEvoMeshDataSource IndexedMeshSource;
        
        public bool IgnoreFirstElement;
        
        [EnumFlags(true)]
        [Tooltip("Which information does this binding must update?")]
        public EIndexedSetMeshMaterialFlag Flags = EIndexedSetMeshMaterialFlag.Mesh | EIndexedSetMeshMaterialFlag.Material | EIndexedSetMeshMaterialFlag.Texture;

        /// <summary>
        /// Used as the X of the mesh lookup key; the inspector limits it to 0 through 15.
        /// </summary>
        [Range(0, 15, order = 1)]
        public int MeshId;
        
        private SetMeshMaterials _meshMaterial;
        
        protected override void Awake()
        {
            _meshMaterial = GetComponent<SetMeshMaterials>();
            base.Awake();
        }
        
        protected override void SetValue(object val)
        {
            if(!_meshMaterial)
            {
                return;
            }
            
            Indexed2DValue indexed = new Indexed2DValue();
            if (val is int)
            {
                indexed.X = 0;
                indexed.Y = (int)val;
            }
            else if(val is Indexed2DValue)
            {
                indexed = (Indexed2DValue)val;
            }

            // With IgnoreFirstElement, row 0 is treated as row 1, so a bound 0 looks up (0, 1) and
            // (2, 0) looks up (2, 1).
            if (IgnoreFirstElement && indexed.Y == 0)
            {
                indexed.Y = 1;
            }
            
            EvoMaterialInfo data = null;
            if(IndexedSource != null) 
                data = IndexedSource.GetData(indexed);
            
            // The mesh, material and texture are applied, and Initialize is called, only when
            // material data is found, even if the mesh flag alone is set.
            if (data != null)
            {
                if (IndexedMeshSource != null && (Flags & EIndexedSetMeshMaterialFlag.Mesh) == EIndexedSetMeshMaterialFlag.Mesh)
                {
                    Indexed2DValue id = new Indexed2DValue(MeshId, indexed.Y);
                    Mesh mesh = IndexedMeshSource.GetData(id);
                    _meshMaterial.SetMesh(mesh);
                }

                if( (Flags & EIndexedSetMeshMaterialFlag.Material) == EIndexedSetMeshMaterialFlag.Material){
                    _meshMaterial.SetMaterial(data.Material);
                }
                    
                if( (Flags & EIndexedSetMeshMaterialFlag.Texture) == EIndexedSetMeshMaterialFlag.Texture){
                    _meshMaterial.SetTexture(data.Texture);
                }
                    
                _meshMaterial.Initialize(true);
            }
        }
    }
}
