/*
 * Enables or disables the ChangeStateComponent on this object from a bound bool, with an option to
 * invert the value.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.UI.Base.Components;
using UnityEngine;

namespace Dravara.Pepe.Common.MVVM
{
    [BindingTypes(typeof(bool))]
    [RequireComponent(typeof(ChangeStateComponent))]
    public class ChangeStateInteractiveBinding : Binding
    {
        private ChangeStateComponent _stateComp;

        [Tooltip("Should the boolean value of the bound property be reversed, such that false means active and true means inactive?")]
        public bool Inverse;

        protected override void Awake()
        {
            _stateComp = GetComponent<ChangeStateComponent>();
            if (_stateComp == null)
            {
                Debug.LogWarning("No ChangeStateComponent found on this GameObject", this);
            }

            base.Awake();
        }

        protected override void SetValue(object val)
        {
            // If Awake found no ChangeStateComponent, every update is ignored.
            if (_stateComp != null)
            {
                bool bVal = (bool)val;
                // With Inverse set, true disables the component and false enables it. val must be
                // a bool, because it is unboxed directly.
                _stateComp.enabled = (Inverse) ? !bVal : bVal;
            }
        }
    }
}
