/*
 * Sets the _Emission colour on this object's MeshRenderer material to entry ColorIndex of an
 * EvoMaterialInfo looked up by the bound value.
 */
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    public class IndexedSetRendererEmissionColorBinding : Binding
    {
        public int ColorIndex;

        public EvoMaterialInfoDataSource IndexedSource;
        
        private MeshRenderer _meshRenderer;
        
        protected override void Awake()
        {
            _meshRenderer = GetComponent<MeshRenderer>();
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            // The class has no RequireComponent, so an object without a MeshRenderer ignores
            // values.
            if(!_meshRenderer)
            {
                return;
            }
            
            EvoMaterialInfo data = IndexedSource.GetData(val);
            if (data != null)
            {
                if (data.Colors.Length > ColorIndex)
                {
                    // Reading renderer.material gives this renderer its own material instance, so
                    // other renderers sharing the material keep their emission.
                    _meshRenderer.material.SetColor("_Emission", data.Colors[ColorIndex]);
                }
                else
                {
                    Debug.LogError("Error in color configuration. " + IndexedSource.name + " does not have color " + ColorIndex);
                }
            }
        }
    }
}
