/*
 * Shows the icon of a bound game item by resolving its icon path through AssetFacade and passing
 * that path to the base raw-image binding; any other value clears the image by passing null.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Common.MVVM
{
    [BindingTypes(typeof(GIBaseItem))]
    public class MaterialIconBinding : BundleRawImageBinding
    {
        public MaterialIconBinding() : base() { }
        protected override void SetValue(object val)
        {
            var item = val as GIBaseItem;
            if (item == null)
            {
                base.SetValue(null);
                return;
            }

            // AssetFacade is resolved from the ServiceFactory on every call.
            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            base.SetValue(assetFacade.GetIconPath(item));
        }
    }
}
