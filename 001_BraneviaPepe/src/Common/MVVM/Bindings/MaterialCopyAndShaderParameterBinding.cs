/*
 * Writes a bound number, color or texture into one shader property of a private copy of this
 * object's material. Awake copies the material from a MeshRenderer, or else from a Graphic,
 * assigns the copy back, and caches the property ID. SetValue then dispatches on the runtime type
 * of the value.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(int), typeof(float), typeof(Color), typeof(Texture))]
    public class MaterialCopyAndShaderParameterBinding : Binding
    {
        [SerializeField, UsedImplicitly] private string _shaderProperty;
        private Material _material;
        private bool _isValid;
        private int _propertyId;

        public MaterialCopyAndShaderParameterBinding() { }

        protected override void Awake()
        {
            FindMaterial();
            // The binding is valid only when a material was found, the property name is non-empty
            // and the material has that property; otherwise every SetValue does nothing.
            _isValid = _material != null && !string.IsNullOrEmpty(_shaderProperty) && _material.HasProperty(_shaderProperty);
            if (_isValid)
            {
                _propertyId = Shader.PropertyToID(_shaderProperty);
            }
            else
            {
                Debug.LogWarningFormat(gameObject, "[MaterialCopyAndShaderParameterBinding::Start] Could not find shader property \"{0}\"", _shaderProperty);
            }
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if (!_isValid) { return; }

            // The value is matched against float, int, Color and Texture in turn; any other type,
            // or null, is ignored.
            if (val is float)
            {
                _material.SetFloat(_propertyId, (float)val);
            }
            else if (val is int)
            {
                _material.SetInt(_propertyId, (int)val);
            }
            else if(val is Color)
            {
                _material.SetColor(_propertyId, (Color)val);
            }
            else if (val is Texture)
            {
                _material.SetTexture(_propertyId, (Texture)val);
            }
        }

        /// <summary>
        /// A MeshRenderer takes priority over a Graphic. Copying the material means that property
        /// changes reach only this object and not other users of the original.
        /// </summary>
        private void FindMaterial()
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                _material = new Material(meshRenderer.sharedMaterial);
                meshRenderer.material = _material;
            }
            else
            {
                Graphic graphic = GetComponent<Graphic>();
                if (graphic != null)
                {
                    _material = new Material(graphic.material);
                    graphic.material = _material;
                }
            }
        }
    }
}
