/*
 * Category tile for the building shop. On show it sets a localized title, an icon path looked up
 * from the serialized key, and a formatted count of building notifications. GoToShopBuildings
 * switches the UI to the SHOP_BUILDINGS state.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Shop
{
    public class ShopBuildingCategoryViewModel : ViewModel
    {
        public PropertyBinding<string> BuildingTitle;
        public PropertyBinding<string> ShopBuildingIconPath;
        public PropertyBinding<IEnumerable<string>> AvailableBuildings;

        [SerializeField, UsedImplicitly] private string _storeBuildings;
        
        public override void OnShow()
        {
            base.OnShow();

            // Services and values are read again on every show, so the title, icon and count are
            // refreshed each time the tile appears.
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            BuildingTitle.Value = localizationService.Localize("store_buildings");
            ShopBuildingIconPath.Value = assetFacade.GetStoreIconPath(_storeBuildings);
            // The count comes from the buildings notification badge node and is formatted with a
            // second argument of 3.
            int availableBuildingsCount = NotificationBadgeManager.Instance.GetNotificationValue<BuildingsNotificationBadgeNode>(null, false);
            AvailableBuildings.Value = InGameNotificationUtils.Format(availableBuildingsCount, 3);
        }

        public void GoToShopBuildings()
        {
            Branevia.UI.Base.UIManager.Instance.ChangeState("SHOP_BUILDINGS");
        }
    }
}
