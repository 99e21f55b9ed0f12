using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Shows its game object while the bound bool is true (false with _inverse).
    /// </summary>
    [BindingTypes(typeof(bool))]
    public class ActiveBinding : Binding
    {
        [SerializeField]
        private bool _inverse;

        protected override void SetValue(object val)
        {
            if (val is bool)
            {
                gameObject.SetActive((bool)val != _inverse);
            }
        }
    }
}
