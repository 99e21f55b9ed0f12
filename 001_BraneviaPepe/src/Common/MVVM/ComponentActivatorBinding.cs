/*
 * Enables or disables one serialized MonoBehaviour from a bound bool. The value is unboxed before
 * the null check, so it must be a bool even when no component is assigned.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    [BindingTypes(typeof(bool))]
    public class ComponentActivatorBinding : Binding
    {
        [SerializeField]
        private MonoBehaviour _component;

        protected override void SetValue(object val)
        {
            bool componentValue = (bool)val;

            if (_component != null)
            {
                _component.enabled = componentValue;
            }
        }
    }
}
