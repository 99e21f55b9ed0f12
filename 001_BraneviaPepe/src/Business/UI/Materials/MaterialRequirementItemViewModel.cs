/*
 * Shows one material requirement. SetData stores the MaterialRequirementItemInfo and resolves the
 * search and inventory facades. OnShow loads the item's small icon and fills the amount text and
 * the availability flag. A click on a material the player lacks opens the gold store for gold, or
 * starts a resource search for the required quantity of any other material. Otherwise the click
 * opens the item's info rewards popup.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.UI;
using Object = System.Object;

namespace Branevia.Pepe.Business.UI.Materials
{
    public class MaterialRequirementItemViewModel : ViewModel
    {
        private MaterialRequirementItemInfo _data;
        private ResourceSearchFacade _searchFacade;
        private InventoryFacade _inventoryFacade;

        public PropertyBinding<Sprite> MaterialIcon;
        public PropertyBinding<string> MaterialAmount;
        public PropertyBinding<bool> MaterialAvailable;

        public override void SetData(object data)
        {
            // Data of any other type leaves _data null, and OnShow and MaterialClick then do
            // nothing.
            _data = data as MaterialRequirementItemInfo;
            _searchFacade = ServiceFactory.Instance.Resolve<ResourceSearchFacade>();
            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_data != null)
            {
                ServiceFactory.Instance.Resolve<AssetFacade>().LoadIcon(_data.MaterialInfo.GameItem, OnMaterialIconLoaded, AssetFacade.EIconType.Small);
                if (_data.MaterialInfo.RequiredQuantity > 0 && _data.MaterialInfo.MaterialId == _inventoryFacade.Currency.GoldId || _data.MaterialInfo.MaterialId == _inventoryFacade.Currency.GemId)
                {
                    // Only the required quantity is shown here, formatted by ToUnitPresentation.
                    MaterialAmount.Value = StringUtils.ToUnitPresentation(_data.MaterialInfo.RequiredQuantity.ToString());
                }
                else
                {
                    // Otherwise the text is owned and required, each formatted, joined by a slash,
                    // so 3 owned of 10 needed shows the two values around "/".
                    MaterialAmount.Value = StringUtils.ToUnitPresentation(_data.MaterialInfo.UserQuantity.ToString()) + "/" + StringUtils.ToUnitPresentation(_data.MaterialInfo.RequiredQuantity.ToString());
                }
                MaterialAvailable.Value = _data.MaterialInfo.HasEnough();
            }
        }

        private void OnMaterialIconLoaded(IAssetHandle obj)
        {
            // Texture assets are turned into a sprite by AssetFacade; any other asset is cast,
            // which gives null when it is not a Sprite.
            MaterialIcon.Value = obj.Asset is Texture2D
                ? ServiceFactory.Instance.Resolve<AssetFacade>().CreateSprite(obj)
                : obj.Asset as Sprite;
        }

        public void MaterialClick()
        {
            if (_data != null)
            {
                if (_data.MaterialInfo.MaterialId == _inventoryFacade.Currency.GoldId)
                {
                    // Gold is compared with the wallet balance; with enough gold the click goes on
                    // to the info popup.
                    if (_data.MaterialInfo.RequiredQuantity > _inventoryFacade.Currency.Gold)
                    {
                        ServiceFactory.Instance.Resolve<StoreLinkFacade>().LinkToStore(EStoreElement.Gold);
                        return;
                    }
                }
                else if (_data.MaterialInfo.RequiredQuantity > _inventoryFacade.GetItemQuantity(_data.MaterialInfo.GameItem.Id))
                {
                    // Asks the search for the full required quantity, not the shortfall, keyed by
                    // material id.
                    var materials = new Dictionary<string, int>
                    {
                        { _data.MaterialInfo.MaterialId, _data.MaterialInfo.RequiredQuantity }
                    };

                    _searchFacade.FindResources(materials);

                    return;
                }

                // Reached only when the player has enough of the clicked material.
                Branevia.UI.Base.UIManager.Instance.ChangeState("INFO_REWARDS_POPUP", _data.MaterialInfo.GameItem);
            }
        }
    }
}
