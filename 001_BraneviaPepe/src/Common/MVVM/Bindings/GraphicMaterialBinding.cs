/*
 * Puts a bound Material on a Graphic and re-enables it, or clears the material on null and can
 * also disable the graphic.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(Graphic))]
    [BindingTypes(typeof(Material))]
    public class GraphicMaterialBinding : Binding
    {
        [SerializeField]
        private bool _disableGraphicWhenNullValue;
        [SerializeField]
        private Graphic _graphic;

        protected override void Awake()
        {
            // Falls back to the Graphic on this object when none was assigned.
            if (_graphic == null)
                _graphic = GetComponent<Graphic>();

            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if(val == null)
            {
                _graphic.material = null;
                if (_disableGraphicWhenNullValue)
                    _graphic.enabled = false;
            }
            else
            {
                // A non-null value that is not a Material leaves the material as it was but still
                // enables the graphic.
                Material mat = val as Material;
                if (mat != null)
                    _graphic.material = mat;

                _graphic.enabled = true;
            }
        }
    }
}
