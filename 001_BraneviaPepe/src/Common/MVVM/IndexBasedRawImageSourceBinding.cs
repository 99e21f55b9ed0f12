/*
 * Shows the texture from _sources at the bound int index on this RawImage. Indices outside the
 * array and null entries leave the current texture in place.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    [RequireComponent(typeof(RawImage))]
    [BindingTypes(typeof(int))]
    public class IndexBasedRawImageSourceBinding : Binding
    {
        [SerializeField]
        private Texture[] _sources;
        
        private RawImage _texture;

        protected override void Awake()
        {
            _texture = GetComponent<RawImage>();
            base.Awake();
        }

        protected override void SetValue(object val)
        {   
            if(_texture != null &&  _sources != null)
            {
                // The bound value must be a boxed int; other types throw InvalidCastException on
                // unboxing.
                int index = (int)val;
                if (index > -1 && index < _sources.Length && _sources[index] != null )
                {
                    _texture.texture = _sources[index];
                }
            }
        }
    }
}
