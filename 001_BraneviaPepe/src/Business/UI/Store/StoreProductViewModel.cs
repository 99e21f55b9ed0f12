/*
 * Drives one store entry's UI by filling data bindings from a StoreProduct: title, reward, cost,
 * description, background, and the live-ops offer decorations such as badge, ribbon, original
 * price, purchase limit and countdown. SetData only stores the product, and OnShow does the work
 * by running the base setup and then the event setup, then listens for inventory messages until
 * OnHide removes the listener. Icons, the background and the badge prefab arrive through
 * asynchronous load callbacks that write their bindings when loading completes. An inventory
 * update that mentions an offer event tagged with this product reruns both setup passes, and
 * Update refreshes the countdown text about once per second while a limited-time player event is
 * held.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Frictionless;
using UnityEngine;
using StoreBadge = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.StoreBadge;
using StoreRibbon = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.StoreRibbon;

namespace Branevia.Pepe.Business.UI.Store
{
    public class StoreProductViewModel : ViewModel
    {
        /// <summary>
        /// Seconds between countdown refreshes in Update.
        /// </summary>
        private const float _updateInterval = 1f;
        /// <summary>
        /// Localization key for the title shown on the free-product button.
        /// </summary>
        private const string _freeLocalizationKey = "storelink_free_buy_button";

        public PropertyBinding<string> NameBinding;
        public PropertyBinding<Material> BackgroundBinding;
        public PropertyBinding<string> RewardAmountBinding;
        public PropertyBinding<Sprite> RewardAmountIconBinding;
        public PropertyBinding<bool> ShowRewardAmountBinding;
        public PropertyBinding<bool> IsRewardAMaterial;

        public PropertyBinding<Sprite> CostIconBinding;
        public PropertyBinding<bool> IsCostAMaterial;
        public PropertyBinding<string> CostBinding;

        public PropertyBinding<bool> ShowDescription;
        public PropertyBinding<string> Description;

        public PropertyBinding<bool> IsTransactionProduct;

        public PropertyBinding<bool> IsFreeProduct;
        public PropertyBinding<string> FreeButtonTitle;
        public PropertyBinding<bool> BuyButtonInteractive;

        public PropertyBinding<string> ShopGenericIconPath;
        public PropertyBinding<IEnumerable<string>> NotificationBadge;

        public PropertyBinding<Color> EnoughResourcesTextColorBinding;

        public PropertyBinding<bool> ShowTopBadgeBinding;
        public PropertyBinding<string> TopBadgeTextBinding;

        public PropertyBinding<bool> ShowPromoRibbonBinding;
        public PropertyBinding<Sprite> RibbonAssetBinding;
        public PropertyBinding<string> RibbonTitleBinding;

        public PropertyBinding<bool> ShowTimeRemainingBinding;
        public PropertyBinding<string> TimeRemainingTextBinding;

        public PropertyBinding<bool> ShowOriginalPrice;
        public PropertyBinding<string> OriginalPriceTextBinding;

        public PropertyBinding<bool> ShowRemainingPurchases;
        public PropertyBinding<int> RemainingPurchases;

        public PropertyBinding<bool> ShowPurchaseLimitWarning;

        /// <summary>
        /// Parent under which the loaded badge prefab is instantiated, assigned in the inspector.
        /// </summary>
        [SerializeField] private Transform _topBadgeTransform;

        /// <summary>
        /// The live badge object; the previous one is destroyed each time a badge prefab finishes
        /// loading.
        /// </summary>
        private GameObject _topBadgeInstance;
        private IAssetHandle _bgAssetHandle;
        private string _bgAssetId;

        /// <summary>
        /// The handle is unloaded before a different badge path is loaded and again in OnDestroy.
        /// </summary>
        private IAssetHandle _badgeAssetHandle;
        /// <summary>
        /// Compared with the newly resolved path so an unchanged badge is not reloaded on every
        /// setup.
        /// </summary>
        private string _badgeAssetPath;

        private StoreProduct _product;

        /// <summary>
        /// Frame time accumulated since the last countdown refresh.
        /// </summary>
        private float _intervalCounter;
        /// <summary>
        /// When non-null, Update keeps refreshing the countdown text for this event.
        /// </summary>
        private PlayerItemLiveOpsEvent _playerItemLimitedTimeEvent;

        /// <summary>
        /// Colours for material cost text, chosen by whether the inventory covers the price.
        /// </summary>
        [SerializeField] private Color _enoughResourcesTextColor;
        [SerializeField] private Color _notEnoughResourcesTextColor;
        /// <summary>
        /// Whether the first payment item is a material; reset to false at the start of each base
        /// setup.
        /// </summary>
        private bool _isCostAMaterial;

        /// <summary>
        /// Null or non-StoreProduct data is ignored and the previous product stays; nothing is
        /// bound until OnShow or an inventory update.
        /// </summary>
        public override void SetData(object data)
        {
            var storeProduct = data as StoreProduct;

            if (storeProduct == null)
            {
                return;
            }

            _product = storeProduct;
        }

        public override void OnShow()
        {
            base.OnShow();

            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            // Base bindings are filled first, then the event pass resets and fills the offer
            // decorations.
            SetupBaseProductElements(assetFacade, localizationService);
            SetupEventElements(assetFacade, localizationService);

            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdate);
        }

        /// <summary>
        /// With a base product, name, reward, cost and free state are derived from it; without one
        /// those bindings are reset to empty defaults. The transaction flag, description,
        /// notification count, icon path and background are set in both cases.
        /// </summary>
        private void SetupBaseProductElements(AssetFacade assetFacade, LocalizationService localizationService)
        {
            _isCostAMaterial = false;
            IsRewardAMaterial.Value = false;

            var storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();
            GIBaseProduct baseProduct = _product == null ? null : _product.BaseProduct;

            if (baseProduct != null)
            {
                NameBinding.Value =
                    LocalizationFacade.GetLocalizationKey(baseProduct, "TITLE", assetFacade, EAssetType.TitleKey);

                // Only the first purchased item is presented as the reward.
                GIQuantifiedGameItemReference rewardItem =
                    baseProduct.PurchasedItems.Count > 0 ? baseProduct.PurchasedItems[0] : null;

                bool hasReward = rewardItem != null;

                RewardAmountBinding.Value = hasReward ? rewardItem.Amount.ToString() : string.Empty;

                var itemsManager = ServiceFactory.Instance.Resolve<GameItemFacade>();
                
                // The reward amount and icon appear only when the product has no description; a
                // description takes their place.
                bool mustShowRewardAmount = hasReward && string.IsNullOrEmpty(_product.Description);
                
                if (mustShowRewardAmount)
                {
                    GIBaseItem item = itemsManager.GetGameItemById(rewardItem.ItemId, GameItemType.Unknown);

                    // Cleared before the asynchronous load so a previous icon does not linger
                    // while the new one loads.
                    RewardAmountIconBinding.Value = null;

                    assetFacade.LoadIcon(item, OnRewardIconLoaded, AssetFacade.EIconType.Regular);

                    // Set from the definition now; OnRewardIconLoaded resets it to false if the
                    // loaded asset is empty.
                    IsRewardAMaterial.Value = item is GIMaterial;
                }

                ShowRewardAmountBinding.Value = mustShowRewardAmount;

                // Default cost text; for a conversion product paid with a material it is prefixed
                // below with the owned count.
                string costText = storeFacade.GetCost(baseProduct);
                Color costColor = _enoughResourcesTextColor;

                var conversionProduct = baseProduct as GIConversionProduct;

                if (conversionProduct != null)
                {
                    List<GIQuantifiedGameItemReference> paymentItems = storeFacade.GetPaymentItems(conversionProduct);

                    // A conversion product with no payment list is logged and its entry destroyed,
                    // and the return skips every remaining binding.
                    if (paymentItems == null)
                    {
                        Debug.LogErrorFormat("Invalid payment item for conversion product [{0}].", conversionProduct);

                        Destroy(gameObject);

                        return;
                    }

                    GIQuantifiedGameItemReference costItem = paymentItems.Count > 0 ? paymentItems[0] : null;

                    if (costItem != null)
                    {
                        GIBaseItem costItemDef = itemsManager.GetGameItemById(costItem.ItemId, GameItemType.Unknown);

                        int totalOfItemsInInventory = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemQuantity(costItem.ItemId);
                        bool hasEnough = costItem.Amount <= totalOfItemsInInventory;

                        _isCostAMaterial = costItemDef is GIMaterial;
                        IsCostAMaterial.Value = _isCostAMaterial;

                        // Example: owning 3 of a material with cost text "5" gives "3/5" in the
                        // not-enough colour, while owning 7 gives "7/5" in the enough colour.
                        // Non-material costs keep the plain text and the enough colour.
                        if (_isCostAMaterial)
                        {
                            costText = totalOfItemsInInventory + "/" + costText;
                            costColor = hasEnough ? _enoughResourcesTextColor : _notEnoughResourcesTextColor;
                        }

                        assetFacade.LoadIcon(costItemDef, OnCostIconLoaded, AssetFacade.EIconType.Small);
                    }

                    // Free when there is no payment item or its amount is zero or less; only then
                    // is the free button title localized.
                    IsFreeProduct.Value = costItem == null || costItem.Amount <= 0;

                    if (IsFreeProduct.Value)
                    {
                        FreeButtonTitle.Value = localizationService.Localize(_freeLocalizationKey);
                    }
                }
                else
                {
                    // Products that are not conversion products are never flagged free.
                    IsFreeProduct.Value = false;
                }

                CostBinding.Value = costText;
                EnoughResourcesTextColorBinding.Value = costColor;
            }
            else
            {
                // No base product: every product-derived binding goes back to an empty or default
                // value.
                NameBinding.Value = string.Empty;
                RewardAmountBinding.Value = string.Empty;
                RewardAmountIconBinding.Value = null;
                ShowRewardAmountBinding.Value = false;

                CostIconBinding.Value = null;
                IsCostAMaterial.Value = false;

                IsFreeProduct.Value = false;
                FreeButtonTitle.Value = string.Empty;


                CostBinding.Value = string.Empty;
                EnoughResourcesTextColorBinding.Value = _enoughResourcesTextColor;
            }

            IsTransactionProduct.Value = baseProduct is GITransactionProduct;

            bool hasDescription = _product != null && !string.IsNullOrEmpty(_product.Description);

            ShowDescription.Value = hasDescription;
            // Literal backslash-n sequences in the localized text become real line breaks.
            Description.Value = hasDescription ? localizationService.Localize(_product.Description).Replace("\\n", "\n") : string.Empty;

            // Re-enabled on every setup, which also undoes a disable left by an earlier purchase.
            BuyButtonInteractive.Value = true;

            // The badge count is 0 when there is no product or base product.
            int notificationValue = _product == null || _product.BaseProduct == null ? 0 : NotificationBadgeManager.Instance.GetNotificationValue<ProductNotificationBadgeNode>(_product.BaseProduct.Id, false);
            NotificationBadge.Value = InGameNotificationUtils.FormatSingle(notificationValue);

            ShopGenericIconPath.Value = _product == null || _product.BaseProduct == null ? null : assetFacade.GetMappedAssetUnityPath(_product.BaseProduct, EAssetType.Icon, "Assets/UI/Textures/Shop/");

            // With no product the callback gets null and returns at once, so the existing
            // background binding is left unchanged.
            if (_product == null)
            {
                OnBackgroundLoaded(null);
            }
            else
            {
                assetFacade.GetAssetFromAssetMapByType(
                    _product.Tag, _product.AssetsMap, OnBackgroundLoaded, EAssetType.Background);
            }
        }

        /// <summary>
        /// An empty asset clears the material flag and leaves the icon null, as set before loading.
        /// A Texture2D is turned into a sprite by the asset facade; any other asset is cast to
        /// Sprite, giving null if it is not one.
        /// </summary>
        private void OnRewardIconLoaded(IAssetHandle obj)
        {
            if (obj.Asset == null)
            {
                IsRewardAMaterial.Value = false;
                return;
            }

            RewardAmountIconBinding.Value = obj.Asset is Texture2D
                ? ServiceFactory.Instance.Resolve<AssetFacade>().CreateSprite(obj)
                : obj.Asset as Sprite;
        }

        /// <summary>
        /// Same conversion as the reward icon, but an empty asset simply leaves the binding null.
        /// </summary>
        private void OnCostIconLoaded(IAssetHandle obj)
        {
            CostIconBinding.Value = obj.Asset is Texture2D
                ? ServiceFactory.Instance.Resolve<AssetFacade>().CreateSprite(obj)
                : obj.Asset as Sprite;
        }

        /// <summary>
        /// Hides all offer decorations, then shows those the product's current offer event
        /// provides. It returns with everything hidden when there is no product, the object is
        /// inactive in the hierarchy, or no event matches the product tag.
        /// </summary>
        private void SetupEventElements(AssetFacade assetFacade, LocalizationService localizationService)
        {
            ClearEventElements();

            if (_product == null || !gameObject.activeInHierarchy)
            {
                return;
            }
            
            var liveOpsEventFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();

            GIStoreOfferEvent storeOfferEvent = liveOpsEventFacade.GetEventForProductTag(_product.Tag);

            if (storeOfferEvent == null)
            {
                return;
            }

            // Original price, remaining purchases and the countdown all need the base product.
            if (_product.BaseProduct != null)
            {
                string originalPrice = liveOpsEventFacade.GetOriginalPrice(_product.BaseProduct.Id);

                ShowOriginalPrice.Value = !string.IsNullOrEmpty(originalPrice);
                OriginalPriceTextBinding.Value = originalPrice;

                int remainingPurchases = liveOpsEventFacade.GetRemainingPurchases(_product);
                // A count of zero or less hides the remaining-purchases label.
                ShowRemainingPurchases.Value = remainingPurchases > 0;
                RemainingPurchases.Value = remainingPurchases;

                _playerItemLimitedTimeEvent = liveOpsEventFacade.GetPlayerEventForProductTag(_product.Tag);

                // UpdateTime runs at once so the countdown text is filled before the first Update
                // tick.
                if (_playerItemLimitedTimeEvent != null && _playerItemLimitedTimeEvent.IsCountingDownToChangeState())
                {
                    ShowTimeRemainingBinding.Value = true;
                    UpdateTime();
                }
            }

            var storeBadgeMerchandising = storeOfferEvent.GetMerchandising<StoreBadge>();
            ShowTopBadgeBinding.Value = storeBadgeMerchandising != null;

            if (storeBadgeMerchandising != null)
            {
                string locKey = LocalizationFacade.GetLocalizationKey(storeBadgeMerchandising, "DESCRIPTION", assetFacade, EAssetType.DescriptionKey);
                TopBadgeTextBinding.Value = localizationService.Localize(locKey);

                string badgeAssetPath = assetFacade.GetMerchandisingAsset(storeBadgeMerchandising, EAssetType.Model);

                // A new load happens only when the path changes: the old handle is unloaded first,
                // and an empty path starts no load.
                if (_badgeAssetPath != badgeAssetPath)
                {
                    _badgeAssetPath = badgeAssetPath;

                    if (_badgeAssetHandle != null)
                    {
                        _badgeAssetHandle.Unload();
                    }

                    if (!string.IsNullOrEmpty(_badgeAssetPath))
                    {
                        _badgeAssetHandle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(_badgeAssetPath, OnTopBadgeLoaded, string.Empty);
                    }
                }
            }

            // The ribbon text is shown only when the ribbon has a non-empty icon path.
            var ribbon = storeOfferEvent.GetMerchandising<StoreRibbon>();

            if (ribbon != null)
            {
                var ribbonIconPath = assetFacade.GetMerchandisingAsset(ribbon, EAssetType.Icon);

                var ribbonTitleLocKey = LocalizationFacade.GetLocalizationKey(ribbon, "DESCRIPTION", assetFacade, EAssetType.DescriptionKey);

                if (!string.IsNullOrEmpty(ribbonIconPath))
                {
                    RibbonTitleBinding.Value = localizationService.Localize(ribbonTitleLocKey);

                    ShowPromoRibbonBinding.Value = true;
                }
            }
        }

        /// <summary>
        /// A null handle or asset leaves the background untouched; any other asset must be a
        /// Material, since the direct cast throws InvalidCastException otherwise.
        /// </summary>
        private void OnBackgroundLoaded(IAssetHandle obj)
        {
            if (obj == null || obj.Asset == null)
            {
                return;
            }

            BackgroundBinding.Value = ((Material)obj.Asset);
        }

        /// <summary>
        /// Replaces any earlier badge with a new instance under the badge parent, reset to unit
        /// scale and zero local position so it sits exactly at that parent.
        /// </summary>
        private void OnTopBadgeLoaded(IAssetHandle assetHandle)
        {
            var merchandisingPrefab = assetHandle.Asset as GameObject;

            if (merchandisingPrefab == null)
            {
                Debug.LogWarning("Merchandising Prefab is null.", this);
                return;
            }

            Destroy(_topBadgeInstance);
            _topBadgeInstance = Instantiate(merchandisingPrefab, _topBadgeTransform);
            _topBadgeInstance.transform.localScale = Vector3.one;
            _topBadgeInstance.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Resets only the event bindings; the limited-time event field is not touched here.
        /// </summary>
        private void ClearEventElements()
        {
            ShowTopBadgeBinding.Value = false;

            ShowTimeRemainingBinding.Value = false;
            ShowOriginalPrice.Value = false;
            ShowPromoRibbonBinding.Value = false;
            ShowRemainingPurchases.Value = false;
            ShowPurchaseLimitWarning.Value = false;

            OriginalPriceTextBinding.Value = string.Empty;
            RemainingPurchases.Value = 0;

            TopBadgeTextBinding.Value = string.Empty;

            RibbonTitleBinding.Value = string.Empty;
        }

        /// <summary>
        /// Releases any asset handles still held when the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (_bgAssetHandle != null)
            {
                _bgAssetHandle.Unload();
            }

            if (_badgeAssetHandle != null)
            {
                _badgeAssetHandle.Unload();
            }
        }



        /// <summary>
        /// Removes the inventory listener before the base hide, pairing with the listener added in
        /// OnShow.
        /// </summary>
        public override void OnHide()
        {
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdate);

            base.OnHide();
        }

        /// <summary>
        /// Only an update holding a store offer event whose definition carries this product's tag
        /// triggers a rebuild; all other updates are ignored.
        /// </summary>
        private void OnInventoryUpdate(InventoryItemsMessage obj)
        {
            if (_product == null)
            {
                return;
            }

            PlayerItem playerItem = obj.Items.Find(
                playerItm => playerItm is PlayerItemStoreOfferEvent offerEvent
                             && offerEvent.GetGameItem<GIStoreOfferEvent>().HasProductTag(_product.Tag));

            if (playerItem == null)
            {
                return;
            }

            // The product is stored again and the setup methods rebuild the bindings so the entry
            // follows the updated offer.
            SetData(_product);

            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            SetupBaseProductElements(assetFacade, localizationService);
            SetupEventElements(assetFacade, localizationService);
        }

        public void OnInfoButtonClick()
        {
            InfoButtonFacade infoFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            // The whole store product is passed so the popup can describe it.
            infoFacade.ShowInfoPopup(_product);
        }

        /// <summary>
        /// The button is disabled only when PurchaseProduct accepts the request, and
        /// OnPurchaseEnded enables it again.
        /// </summary>
        public void Buy()
        {
            var storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();

            if (storeFacade.PurchaseProduct(_product.BaseProduct, OnPurchaseEnded))
            {
                BuyButtonInteractive.Value = false;
            }
        }

        private void OnPurchaseEnded()
        {
            BuyButtonInteractive.Value = true;
        }

        /// <summary>
        /// Idle unless both a product and a limited-time event are set.
        /// </summary>
        private void Update()
        {
            if (_product == null || _playerItemLimitedTimeEvent == null)
            {
                return;
            }

            _intervalCounter += Time.deltaTime;

            if (_intervalCounter < _updateInterval)
            {
                return;
            }

            // Subtracting instead of zeroing carries leftover time: with 1.3 s accumulated, 0.3 s
            // counts toward the next tick.
            _intervalCounter -= 1f;

            UpdateTime();
        }

        /// <summary>
        /// Writes the text only while time remains; at zero or below the last shown text stays in
        /// place.
        /// </summary>
        private void UpdateTime()
        {
            var liveOpsEventFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();

            int timeRemaining = liveOpsEventFacade.GetTimeRemainingToChangeState(_playerItemLimitedTimeEvent);

            if (timeRemaining > 0)
            {
                var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                TimeRemainingTextBinding.Value = TimeFormat.FormatTime(timeRemaining, localizationService);
            }
        }
    }
}
