/*
 * Copies the orientation of the nearest OrientationViewModel above this one into both
 * ItemOrientation and the Orientation binding, on each enable or whenever Refresh is called.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public class OrientationViewModel : ViewModel
    {
        public Orientations ItemOrientation;
        public PropertyBinding<Orientations> Orientation;

        public void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            if (transform.parent == null)
            {
                return;
            }

            // The search starts at the parent, so this component never finds itself; with no
            // parent or no such ancestor both values stay unchanged.
            var parentOrientation = transform.parent.GetComponentInParent<OrientationViewModel>();
            if (parentOrientation == null)
            {
                return;
            }

            Orientation.Value = ItemOrientation = parentOrientation.ItemOrientation;
        }
    }
}
