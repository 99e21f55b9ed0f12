/*
 * Swaps this Renderer's material for the entry of _materials at the bound int index. An index
 * outside the array leaves the material unchanged.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    [RequireComponent(typeof(Renderer))]
    [BindingTypes(typeof(int))]
    public class IndexBasedMeshMaterialBinding : Binding
    {
        [SerializeField]
        private Material[] _materials;
        
        private Renderer _renderer;

        protected override void Awake()
        {
            _renderer = GetComponent<Renderer>();
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if( _materials == null )
            {
                return;
            }
            
            // Unboxing needs a boxed int; other numeric types throw InvalidCastException.
            int index = (int)val;
            if (index > -1 && index < _materials.Length)
            {
                _renderer.material = _materials[index];
            }
        }
    }
}
