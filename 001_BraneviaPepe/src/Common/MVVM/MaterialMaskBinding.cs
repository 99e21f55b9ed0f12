/*
 * Swaps the material of a MaskableGraphic for a bound Material and falls back to a default when
 * the value is not one. Awake captures the graphic's current material as that default unless one
 * was set in the Inspector.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    public class MaterialMaskBinding : Binding
    {        
        [SerializeField, UsedImplicitly] private Material _defaultMaterial;
        private MaskableGraphic _graphic;

        public MaterialMaskBinding() { }
        
        protected override void Awake()
        {
            _graphic = GetComponent<MaskableGraphic>();
            if (_graphic != null && _graphic.material != null && _defaultMaterial == null)
            {
                _defaultMaterial = _graphic.material;
            }
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            var material = val as Material;
            // Assigning the same material again is skipped.
            if (material == _graphic.material)
            {
                return;
            }
            if(material != null)
            {
                _graphic.material = material;
            }
            else
            {
                // Null or any non-Material value restores the default material.
                _graphic.material = _defaultMaterial;
            }
        }
    }
}
