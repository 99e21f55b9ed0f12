/*
 * Sets the constraint mode of the GridLayoutGroup on this object from the bound enum value. The
 * component lookup is wrapped in a LazyObject, so GetComponent is not called in the constructor.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Util;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(GridLayoutGroup.Constraint))]
    public class GridLayoutGroupConstraintBinding : Binding
    {
        private readonly LazyObject<GridLayoutGroup> _gridLayoutGroup;

        protected GridLayoutGroupConstraintBinding()
        {
            _gridLayoutGroup = new LazyObject<GridLayoutGroup>(GetComponent<GridLayoutGroup>);
        }

        protected override void SetValue(object obj)
        {
            base.SetValue(obj);
            // The cast throws for null or any non-Constraint value.
            _gridLayoutGroup.Value.constraint = (GridLayoutGroup.Constraint) obj;
        }
    }
}
