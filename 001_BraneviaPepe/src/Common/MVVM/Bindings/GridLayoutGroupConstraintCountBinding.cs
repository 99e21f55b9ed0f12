/*
 * Sets the constraint count of the GridLayoutGroup on this object from the bound int. The lookup
 * is deferred through a LazyObject instead of running in the constructor.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Util;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(int))]
    public class GridLayoutGroupConstraintCountBinding : Binding
    {
        private readonly LazyObject<GridLayoutGroup> _gridLayoutGroup;

        protected GridLayoutGroupConstraintCountBinding()
        {
            _gridLayoutGroup = new LazyObject<GridLayoutGroup>(GetComponent<GridLayoutGroup>);
        }

        protected override void SetValue(object obj)
        {
            base.SetValue(obj);
            // The unboxing cast throws for null or any non-int value.
            _gridLayoutGroup.Value.constraintCount = (int)obj;
        }
    }
}
