/*
 * Sets the interactable flag of this object's Selectable from a bound bool, inverted when _inverse
 * is set, so true with _inverse gives false. Values that are not bool are ignored.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM{
    [BindingTypes(typeof(bool))]
    public class InteractiveBinding : Binding{
        [UsedImplicitly]
        [SerializeField] private bool _inverse;

        protected override void SetValue(object val){
            if (!(val is bool)){
                return;
            }

            Selectable selectable = GetComponent<Selectable>();
            if (selectable != null){
                bool value = System.Convert.ToBoolean(val);
                selectable.interactable = _inverse ? !value : value;
            }
        }
    }
}
