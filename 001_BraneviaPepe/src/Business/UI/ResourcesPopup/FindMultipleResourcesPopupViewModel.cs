/*
 * Fills the popup on each show from the list held by the resource search facade and stores its
 * count. Scrolling is on only above three rows: four items set CanScroll true, three set it false.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.UI.ResourcesPopup
{
    public class FindMultipleResourcesPopupViewModel : ViewModel
    {
        public PropertyBinding<List<FindResourceItem>> FindResourceItems;
        public PropertyBinding<int> ItemsAmount;
        public PropertyBinding<bool> CanScroll;
        
        public FindMultipleResourcesPopupViewModel()
        {
        }

        public override void OnShow()
        {
            base.OnShow();
            FindResourceItems.Value = ServiceFactory.Instance.Resolve<ResourceSearchFacade>().ItemList;
            ItemsAmount.Value = FindResourceItems.Value.Count;
            CanScroll.Value = ItemsAmount.Value > 3;
        }
    }
}
