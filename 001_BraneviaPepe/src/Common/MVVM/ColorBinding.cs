/*
 * Sets the color of the Graphic on this object from a bound Color value. The Graphic is looked up
 * once in Awake, and a warning is logged if there is none.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    [BindingTypes(typeof(Color))]
    public class ColorBinding : Binding
    {
        private Graphic _graphic;

        protected override void Awake()
        {
            _graphic = GetComponent<Graphic>();
            if (_graphic == null)
            {
                Debug.LogWarning("Binding has no Graphic component to operate on - will be ignored", this);
            }

            base.Awake();
        }

        protected override void SetValue(object val)
        {
            // Non-Color values, including null, are ignored, as is every value when no Graphic was
            // found.
            if (val is Color && _graphic != null)
            {
                _graphic.color = (Color)val;
            }
        }
    }
}
