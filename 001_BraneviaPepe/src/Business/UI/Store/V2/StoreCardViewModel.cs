/*
 * Drives one store card view from a StoreProductViewData. SetData first releases everything the
 * previous product loaded, then fills the bindings and starts the background, icon and badge
 * loads, whose callbacks fill in the images later. Offerwall products also subscribe to the ad
 * manager's offerwall state, and OnHide undoes that subscription and releases all handles. Update
 * refreshes the countdown once per second while the product has a remaining-time function.
 * Purchase clicks disable the buy button until the purchase action calls back.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Business.UI.Store.V2
{
    // This class is tied between two prefabs:
    //  -- StoreCardViewV2 --
    //  --- StoreTransactionCardViewV2 ---
    public class StoreCardViewModel : ViewModel
    {
        // *** COMMON TO TRANSACTION CARD ***
        public PropertyBinding<Material> Background;
        /// <summary>
        /// Moves through Loading, On (with a texture) and Off; SetData sets Loading, the icon
        /// callbacks set On, and ClearAllHandles sets Off.
        /// </summary>
        public PropertyBinding<RawImageBindingSetup> MainIconSetup;
        public PropertyBinding<string> Title;
        public PropertyBinding<bool> DescriptionActive;
        public PropertyBinding<string> Description;
        /// <summary>
        /// True only for TransactionProduct; in that case SetData loads no cost icon.
        /// </summary>
        public PropertyBinding<bool> IsTransaction;

        // *** OLD & TRANSACTION VIEW ***
        public PropertyBinding<bool> CostActive;

        // *** $ PRODUCT ***
        // ** TRANSACTION VIEW **
        public PropertyBinding<bool> CostIsMaterial;
        /// <summary>
        /// Filled only by OnCostIconLoaded, so it stays null for transaction cards.
        /// </summary>
        public PropertyBinding<Sprite> CostIcon;

        // *** OLD & TRANSACTION VIEW ***
        public PropertyBinding<string> CostAmount;
        /// <summary>
        /// Chosen once in SetData from CanPurchaseFunc and not re-evaluated later, not even by
        /// Update.
        /// </summary>
        public PropertyBinding<Color> CostAmountColor;

        // *** OLD VIEW ***
        public PropertyBinding<bool> RewardActive;
        /// <summary>
        /// The reward row is shown only when there is no description and a reward item exists.
        /// </summary>
        public PropertyBinding<bool> RewardIsMaterial;
        public PropertyBinding<Sprite> RewardIcon;
        public PropertyBinding<string> RewardAmount;

        // *** $ PRODUCT ***
        public PropertyBinding<bool> ShowLoadingWheel;

        /// <summary>
        /// False for offerwall products; OnInfoClicked does nothing unless this is true.
        /// </summary>
        public PropertyBinding<bool> ShowInfoButton;

        // *** REWARD PRODUCT ***
        public PropertyBinding<string> GameItemName;

        /// <summary>
        /// Filled in SetData; HasOwnedAmountText follows it, so an empty string hides the
        /// owned-amount text.
        /// </summary>
        public PropertyBinding<string> OwnedAmount;
        public PropertyBinding<bool> HasOwnedAmountText;

        // *** IN GAME NOTIFICATION ***
        public PropertyBinding<IEnumerable<string>> NotificationBadge;

        // *** LIMITED PURCHASE ***
        public PropertyBinding<bool> IsLimitedPurchase;

        /// <summary>
        /// Written only when the product is a limited purchase, yet OnShow always reports it in the
        /// display event.
        /// </summary>
        public PropertyBinding<int> RemainingPurchases;
        public PropertyBinding<bool> HasReachedPurchaseLimit;


        // *** TIMED PURCHASE ***
        public PropertyBinding<bool> IsTimedPurchase;

        /// <summary>
        /// Formatted text of the remaining offer time, set by UpdateTimeRemaining.
        /// </summary>
        public PropertyBinding<string> RemainingTime;

        // *** BADGE FIELDS ***
        public PropertyBinding<bool> ShowBadge;

        /// <summary>
        /// Assigned only when a badge asset path is present.
        /// </summary>
        public PropertyBinding<string> BadgeText;

        // *** RIBBON FIELDS ***
        public PropertyBinding<bool> ShowRibbon;

        /// <summary>
        /// The ribbon asset path only decides visibility; just this text is bound, and no ribbon
        /// asset is loaded here.
        /// </summary>
        public PropertyBinding<string> RibbonText;

        // *** OLD & TRANSACTION VIEW ***
        public PropertyBinding<bool> BuyButtonInteractive;

        /// <summary>
        /// HasOriginalPrice is true when the product has a non-empty original price, and only then
        /// is OriginalPrice assigned.
        /// </summary>
        public PropertyBinding<bool> HasOriginalPrice;
        public PropertyBinding<string> OriginalPrice;


        // TRANSACTION VIEW
        [SerializeField]
        [UsedImplicitly]
        private Transform _badgeTransform;

        /// <summary>
        /// Stays null until SetData receives a StoreProductViewData. Update, OnShow and OnHide
        /// check for null, but OnPurchaseClicked and OnInfoClicked assume SetData has already run
        /// with valid data.
        /// </summary>
        private StoreProductViewData _productData;

        /// <summary>
        /// Each service is resolved from ServiceFactory on the first access to Value.
        /// </summary>
        private readonly LazyObject<AssetFacade> _assetFacade;
        private readonly LazyObject<LocalizationService> _localizationService;
        private readonly LazyObject<TutorialFacade> _tutorialfacade;

        // offerwall
        private const string _offerwallPopupTitle = "offerwall_popup_title";
        /// <summary>
        /// Localization keys handed to UIManagerUtils.MessageBox for the offerwall popups.
        /// </summary>
        private const string _offerwallPopupMessage = "offerwall_popup_description";
        private const string _offerwallPopupTryLaterTitle = "offerwall_popup_title";
        private const string _offerwallPopupTryLaterMessage = "offerwall_popup_try_later_description";
        /// <summary>
        /// The localized text is used as a format string whose first placeholder receives the owned
        /// count.
        /// </summary>
        private const string _lockKeyYouOwn = "info_detailed_lookup_you_own_text";
        private const string _lockMaxRank = "progress_info_max_rank";

        /// <summary>
        /// Set by OnOfferwallStateChange when the state is Unavailable; it decides whether a click
        /// on a not-loaded offerwall shows the try-later popup.
        /// </summary>
        private bool _offerwallTryLater = false;

        /// <summary>
        /// The handles are owned by this view model and released through ClearAllHandles, which
        /// SetData and OnHide call.
        /// </summary>
        private IAssetHandle _bgAssetHandle;
        private IAssetHandle _costIconAssetHandle;
        private IAssetHandle _rewardIconAssetHandle;
        private IAssetHandle _badgeAssetHandle;

        private IAssetHandle _mainIconAssetHandle;
        /// <summary>
        /// Handle for a main icon fetched from a URL rather than from an asset bundle.
        /// </summary>
        private IDownloadableAsset<Texture2D> _mainIconDownloadableHandle;

        /// <summary>
        /// The constructor gives default colours; Unity applies serialized values for these fields
        /// after construction.
        /// </summary>
        [UsedImplicitly]
        [SerializeField]
        private Color _canPurchaseTextColor;

        [UsedImplicitly]
        [SerializeField]
        private Color _cannotPurchaseTextColor;

        /// <summary>
        /// Instantiated under _badgeTransform and destroyed by ClearBadge before any replacement is
        /// made.
        /// </summary>
        private GameObject _badgeInstance;

        /// <summary>
        /// The countdown refreshes at most once per this many seconds of unscaled time, so pausing
        /// time does not stop it.
        /// </summary>
        private const float _timerUpdateFrequencyInSeconds = 1f;
        private float _nextUpdateTime;

        /// <summary>
        /// Wraps the services in LazyObject so nothing is resolved until first used.
        /// </summary>
        public StoreCardViewModel()
        {
            _canPurchaseTextColor = Color.white;
            _cannotPurchaseTextColor = Color.red;
            _assetFacade = new LazyObject<AssetFacade>(ServiceFactory.Instance.Resolve<AssetFacade>);
            _localizationService = new LazyObject<LocalizationService>(ServiceFactory.Instance.Resolve<LocalizationService>);
            _tutorialfacade = new LazyObject<TutorialFacade>(ServiceFactory.Instance.Resolve<TutorialFacade>);
        }

        /// <summary>
        /// Unity calls this every frame; it does work only when the product has a remaining-time
        /// function.
        /// </summary>
        [UsedImplicitly]
        private void Update()
        {
            if (_productData == null || _productData.GetOfferRemainingTimeFunc == null)
            {
                return;
            }

            if (UnityEngine.Time.unscaledTime > _nextUpdateTime)
            {
                // Subtracts the overshoot to keep ticks on a steady grid. For example, with
                // _nextUpdateTime 10 and unscaledTime 10.3, the new value is 10.3 + 1 − 0.3 = 11,
                // not 11.3.
                _nextUpdateTime = UnityEngine.Time.unscaledTime + _timerUpdateFrequencyInSeconds - (UnityEngine.Time.unscaledTime - _nextUpdateTime);

                UpdateTimeRemaining(_productData.GetOfferRemainingTimeFunc.Invoke());
            }
        }

        /// <summary>
        /// The same view model can be reused for different products; each call fully resets its
        /// state.
        /// </summary>
        public override void SetData(object data)
        {
            // Releases the previous product's handles, icons and badge before new loads start.
            ClearAllHandles();
            // Any object that is not a StoreProductViewData, including null, leaves the card
            // cleared and skips the rest.
            _productData = data as StoreProductViewData;

            if (_productData == null)
            {
                return;
            }

            // Loads asynchronously; OnBackgroundLoaded sets Background when the load ends.
            _bgAssetHandle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(_productData.BackgroundAssetPath, OnBackgroundLoaded);

            if (_productData.ProductType == StoreProductType.OfferwallProduct)
            {
                // The wheel stays on until the offerwall state reports something other than
                // Loading.
                ShowLoadingWheel.Value = true;
                InitializeOfferwall();
            }
            else
            {
                ShowLoadingWheel.Value = false;
            }

            // The icon shows the loading state until one of the main-icon callbacks replaces it.
            MainIconSetup.Value = new RawImageBindingSetup(ERawImageBindingState.Loading);

            if (!string.IsNullOrEmpty(_productData.MainIconAssetPath))
            {
                // Both a bundle path and a URL may be given; whichever callback runs last sets the
                // icon.
                _mainIconAssetHandle = AssetBundleLoadFacade.AssetLoader.LoadAsset(_productData.MainIconAssetPath, OnMainIconLoaded);
            }

            if (!string.IsNullOrEmpty(_productData.MainIconUrl))
            {
                // The downloaded bytes are converted to a Texture2D before OnMainIconDownloaded
                // receives them.
                _mainIconDownloadableHandle = DownloadableAssetSystem.Instance.LoadAsset(_productData.MainIconUrl, DownloadableAssetConversion.ToTexture2D, OnMainIconDownloaded);
            }

            GameItemName.Value = _productData.ItemName;

            Title.Value = _productData.Name;

            // Description and its active flag are set only when the text is non-empty.
            DescriptionActive.Value = !string.IsNullOrEmpty(_productData.Description);
            if (DescriptionActive.Value)
            {
                Description.Value = _productData.Description;
            }

            // Uses the transaction view when the product type is TransactionProduct.
            IsTransaction.Value = (_productData.ProductType == StoreProductType.TransactionProduct);

            ShowInfoButton.Value = _productData.ProductType != StoreProductType.OfferwallProduct;

            // Without a cost amount the cost fields keep whatever values they had before.
            CostActive.Value = !string.IsNullOrEmpty(_productData.CostAmount);
            if (CostActive.Value)
            {
                CostIsMaterial.Value = _productData.CostItem is GIMaterial;
                CostAmount.Value = _productData.CostAmount;
                // CanPurchaseFunc must be set whenever a cost amount is present.
                CostAmountColor.Value = _productData.CanPurchaseFunc.Invoke() ? _canPurchaseTextColor : _cannotPurchaseTextColor;

                // Only the non-transaction view loads the cost item icon here.
                if (!IsTransaction.Value)
                {
                    _costIconAssetHandle = _assetFacade.Value.LoadIcon(_productData.CostItem, OnCostIconLoaded);
                }
            }

            // A description takes the place of the reward row.
            RewardActive.Value = (!DescriptionActive.Value) && (_productData.RewardItem != null);
            if (RewardActive.Value)
            {
                RewardIsMaterial.Value = _productData.RewardItem is GIMaterial;
                RewardAmount.Value = _productData.RewardAmount;
                _rewardIconAssetHandle = _assetFacade.Value.LoadIcon(_productData.RewardItem, OnRewardIconLoaded);
            }

            // The notification value is turned into the string list the badge binding expects.
            NotificationBadge.Value = InGameNotificationUtils.FormatSingle(_productData.NotificationValue);

            // Reset on each SetData so a card reused after a pending purchase becomes clickable
            // again.
            BuyButtonInteractive.Value = true;

            //// *** ORIGINAL PRICE ***
            HasOriginalPrice.Value = !string.IsNullOrEmpty(_productData.OriginalPrice);
            // Set only when present; otherwise OriginalPrice keeps its earlier value.
            if (HasOriginalPrice.Value)
            {
                OriginalPrice.Value = _productData.OriginalPrice;
            }

            //// *** LIMITED PURCHASE ***
            IsLimitedPurchase.Value = _productData.IsLimitedPurchase;
            if (IsLimitedPurchase.Value)
            {
                RemainingPurchases.Value = _productData.RemainingPurchases;
                // Reset to false on each SetData; nothing in this class sets it to true.
                HasReachedPurchaseLimit.Value = false;
            }

            //// *** TIMED PURCHASE ***
            IsTimedPurchase.Value = _productData.GetOfferRemainingTimeFunc != null;
            // A non-null remaining-time function marks a timed offer and also enables the Update
            // countdown.
            if (IsTimedPurchase.Value)
            {
                // Fills the text at once so it does not stay blank until the first Update tick.
                UpdateTimeRemaining(_productData.GetOfferRemainingTimeFunc.Invoke());
            }

            //// *** BADGE ***
            ShowBadge.Value = !string.IsNullOrEmpty(_productData.BadgeAssetPath);
            // The badge prefab is instantiated only after its asynchronous load succeeds, in
            // OnBadgeLoaded.
            if (ShowBadge.Value)
            {
                BadgeText.Value = _productData.BadgeText;
                // Asynchronous load; OnBadgeLoaded instantiates the prefab when it finishes.
                _badgeAssetHandle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(_productData.BadgeAssetPath, OnBadgeLoaded);
            }

            //// *** RIBBON ***
            ShowRibbon.Value = !string.IsNullOrEmpty(_productData.RibbonAssetPath);
            if (ShowRibbon.Value)
            {
                // Only the ribbon text comes from the product data; no ribbon asset is loaded.
                RibbonText.Value = _productData.RibbonText;
            }


            // Owned text appears only after the on-rails tutorial and when AmountOwned is zero or
            // more; a negative value means nothing is shown. This branch reads RewardItem.Type, so
            // a reward item must then exist.
            if (_tutorialfacade.Value.OnRailsTutorialCompleted && (_productData.AmountOwned >= 0))
            {
                // Character pieces
                if (_productData.RewardItem.Type == GameItemType.CharacterPiece)
                {
                    if (_productData.IsMaxQualityCharacter)
                    {
                        // A character already at maximum quality shows the max-rank text instead
                        // of a piece count.
                        OwnedAmount.Value = _localizationService.Value.Localize(_lockMaxRank);
                    }
                    else
                    {
                        string youOwnLocalized = _localizationService.Value.Localize(_lockKeyYouOwn);
                        // Builds "owned/max" from two numbers, each passed through
                        // ToUnitPresentation. For example, 3 owned of 10 gives "3/10" before that
                        // formatting.
                        string piecesCount = $"{_productData.AmountOwned.ToString().ToUnitPresentation()}/{_productData.MaxPossibleAmountOwned.ToString().ToUnitPresentation()}";
                        OwnedAmount.Value = string.Format(youOwnLocalized, piecesCount);
                    }
                }
                // Anything else (non currency + token)
                else if ((_productData.RewardItem.Type != GameItemType.Currency) && (_productData.RewardItem.Type != GameItemType.Token))
                {
                    // Item types other than character pieces, currency and tokens show just the
                    // owned count.
                    string youOwnLocalized = _localizationService.Value.Localize(_lockKeyYouOwn);
                    string ownedAmount = _productData.AmountOwned.ToString().ToUnitPresentation();
                    OwnedAmount.Value = string.Format(youOwnLocalized, ownedAmount);
                }
                else
                {
                    // Currency and token rewards show no owned text.
                    OwnedAmount.Value = string.Empty;
                }
            }

            // If there's no OwnedAmount to show, shows the rest of UI but without text
            else
            {
                // Before the tutorial ends, or when no owned amount is known, the text is emptied
                // rather than hidden.
                OwnedAmount.Value = string.Empty;
            }

            // Derived from the final text, so every branch above also controls visibility.
            HasOwnedAmountText.Value = !string.IsNullOrEmpty(OwnedAmount.Value);
        }

        private void OnMainIconLoaded(IAssetHandle assetHandle)
        {
            // If the asset is not a Texture, the cast yields null and the icon is still marked On.
            MainIconSetup.Value = new RawImageBindingSetup(ERawImageBindingState.On, assetHandle.Asset as Texture);
        }

        private void OnMainIconDownloaded(IDownloadableAsset<Texture2D> downloadableAsset)
        {
            MainIconSetup.Value = new RawImageBindingSetup(ERawImageBindingState.On, downloadableAsset.Asset);
        }

        /// <summary>
        /// Unloads the handle and clears the caller's field, so a second call does nothing.
        /// </summary>
        private void ClearDownloadableAsset(ref IDownloadableAsset<Texture2D> downloadableAsset)
        {
            if (downloadableAsset != null)
            {
                downloadableAsset.Unload();
                downloadableAsset = null;
            }
        }

        /// <summary>
        /// Reports the display event using the cost and remaining-purchase values currently in the
        /// bindings.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();

            if (_productData == null)
            {
                return;
            }

            TrackStoreProductDisplayEvent(_productData.ProductType, _productData.StoreProductId, CostAmount.Value, RemainingPurchases.Value);
        }

        /// <summary>
        /// Reverses InitializeOfferwall: it unsubscribes from state changes and ends the offerwall
        /// opportunity.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();

            if (_productData == null)
            {
                return;
            }

            if (_productData.ProductType == StoreProductType.OfferwallProduct)
            {
                AdvertisementManager.Offerwall.OnChanged -= OnOfferwallStateChange;
                AdvertisementManager.EndOfferWallOpportunity();
            }

            ClearAllHandles();
        }

        /// <summary>
        /// Offerwall cards show the ad, or the try-later popup when it is unavailable. Any other
        /// state (e.g. Loading) does nothing. Other products run the purchase action.
        /// </summary>
        public void OnPurchaseClicked()
        {
            if (_productData.ProductType == StoreProductType.OfferwallProduct)
            {
                if (AdvertisementManager.Offerwall.State == EAdvertisementState.Loaded)
                {
                    // CRITICAL: Showing the offerwall ad directly from a click handler
                    // caused an ANR on some devices (the UI thread got stuck waiting
                    // for the native ad view, specially on low end softwares).
                    // TAG: Offerwall ANR
                    EventProxy.InvokeNextFrame(AdvertisementManager.ShowOfferwall);
                }
                else if (_offerwallTryLater)
                {
                    // Shown only after the offerwall has reported Unavailable.
                    UIManagerUtils.MessageBox(_offerwallPopupTitle, _offerwallPopupTryLaterMessage, null, null);
                }
            }
            else
            {
                // A true result means the purchase started; the button stays disabled until
                // OnPurchaseFinished runs. A false result leaves it enabled.
                if (_productData.PurchaseProductAction.Invoke(OnPurchaseFinished))
                {
                    BuyButtonInteractive.Value = false;
                }
            }
        }

        /// <summary>
        /// Releases every handle and resets the image bindings; SetData and OnHide depend on this.
        /// </summary>
        private void ClearAllHandles()
        {
            ClearAssetHandle(ref _bgAssetHandle);
            ClearAssetHandle(ref _costIconAssetHandle);
            ClearAssetHandle(ref _rewardIconAssetHandle);
            ClearAssetHandle(ref _badgeAssetHandle);
            ClearAssetHandle(ref _mainIconAssetHandle);
            ClearDownloadableAsset(ref _mainIconDownloadableHandle);

            // The image bindings are reset along with the handles so they do not keep references
            // to released assets.
            Background.Value = null;
            CostIcon.Value = null;
            RewardIcon.Value = null;
            MainIconSetup.Value = new RawImageBindingSetup(ERawImageBindingState.Off);

            ClearBadge();
        }

        /// <summary>
        /// Subscribes before beginning the opportunity so that no state change is missed.
        /// </summary>
        private void InitializeOfferwall()
        {
            AdvertisementManager.Offerwall.OnChanged += OnOfferwallStateChange;
            AdvertisementManager.BeginOfferWallOpportunity();

            // The state might already have been updated so manually trigger its logic
            OnOfferwallStateChange(AdvertisementManager.Offerwall.State);
        }

        /// <summary>
        /// Also called directly by InitializeOfferwall with the current state, not only through the
        /// event.
        /// </summary>
        private void OnOfferwallStateChange(EAdvertisementState state)
        {
            // States change is handled in AdvertisementFacade
            if (state == EAdvertisementState.Rewarded)
            {
                // The Rewarded state shows the reward popup.
                UIManagerUtils.MessageBox(_offerwallPopupTitle, _offerwallPopupMessage, null, null);
            }

            // NOTE: Under certain circumstances the 3 below states
            // for the offerwall were not reached, which leaves the store card
            // with no information. To avoid such cases, we're calling the load
            // method here if no other load is being performed or has already been performed
            if (state != EAdvertisementState.Unavailable && state != EAdvertisementState.Loading && state != EAdvertisementState.Loaded)
            {
                // Any state other than Unavailable, Loading or Loaded, such as Rewarded, schedules
                // a new offerwall load on the next frame.
                EventProxy.InvokeNextFrame(AdvertisementManager.LoadOfferwall);
            }

            // Try later state
            _offerwallTryLater = state == EAdvertisementState.Unavailable;
            // The wheel is tied to the Loading state only.
            ShowLoadingWheel.Value = state == EAdvertisementState.Loading;
        }

        /// <summary>
        /// Unloads the handle and sets the referenced variable to null; null input is ignored.
        /// </summary>
        private static void ClearAssetHandle(ref IAssetHandle assetHandle)
        {
            if (assetHandle != null)
            {
                assetHandle.Unload();
                assetHandle = null;
            }
        }

        /// <summary>
        /// A failed or empty load unloads the handle passed in and leaves Background unchanged.
        /// </summary>
        private void OnBackgroundLoaded(IAssetHandle assetHandle)
        {
            if (assetHandle == null || assetHandle.Asset == null)
            {
                ClearAssetHandle(ref assetHandle);
                return;
            }

            // A direct cast, so the background asset must be a Material.
            Background.Value = (Material)assetHandle.Asset;
        }

        private void OnCostIconLoaded(IAssetHandle assetHandle)
        {
            if (assetHandle == null || assetHandle.Asset == null)
            {
                ClearAssetHandle(ref assetHandle);
                return;
            }

            // A Texture2D is wrapped into a new Sprite through the asset facade; any other asset
            // is used as a Sprite, or null if it is not one.
            CostIcon.Value = (assetHandle.Asset as Texture2D) != null
                ? _assetFacade.Value.CreateSprite(assetHandle)
                : assetHandle.Asset as Sprite;
        }

        private void OnRewardIconLoaded(IAssetHandle assetHandle)
        {
            if (assetHandle == null || assetHandle.Asset == null)
            {
                ClearAssetHandle(ref assetHandle);
                // On failure the material flag is also turned off, so the reward row does not show
                // a material style with no icon.
                RewardIsMaterial.Value = false;
                return;
            }

            RewardIcon.Value = (assetHandle.Asset as Texture2D) != null
                ? _assetFacade.Value.CreateSprite(assetHandle)
                : assetHandle.Asset as Sprite;
        }

        private void OnBadgeLoaded(IAssetHandle assetHandle)
        {
            if (assetHandle == null || assetHandle.Asset == null)
            {
                ClearAssetHandle(ref assetHandle);
                return;
            }

            // An asset that is not a GameObject becomes null, and InstantiateBadge then only
            // clears the old badge.
            InstantiateBadge(assetHandle.Asset as GameObject);
        }

        private void InstantiateBadge(GameObject badgePrefab)
        {
            // Clears the old badge first, so at most one badge instance exists at a time.
            ClearBadge();
            if (badgePrefab == null)
            {
                return;
            }

            // Parented under the serialized _badgeTransform and placed at its origin with unit
            // scale.
            _badgeInstance = Object.Instantiate(badgePrefab, _badgeTransform);
            _badgeInstance.transform.localScale = Vector3.one;
            _badgeInstance.transform.localPosition = Vector3.zero;
        }

        private void ClearBadge()
        {
            if (_badgeInstance != null)
            {
                Object.Destroy(_badgeInstance);
                _badgeInstance = null;
            }
        }

        private void OnPurchaseFinished()
        {
            // Called back by the purchase action to re-enable the buy button.
            BuyButtonInteractive.Value = true;
        }

        private void UpdateTimeRemaining(int remainingTime)
        {
            // Formats the integer remaining time through TimeFormat using the localization
            // service.
            RemainingTime.Value = TimeFormat.FormatTime(remainingTime, _localizationService.Value);
        }

        /// <summary>
        /// Does nothing when the info button is hidden, as it is for offerwall products. Otherwise
        /// it clears the notification badge, except for the static reatomizer store, then tracks
        /// the click and opens the info popup.
        /// </summary>
        public void OnInfoClicked()
        {
            if (ShowInfoButton.Value)
            {
                if (_productData.StoreId != StoreFacade.StaticReatomizerStoreId)
                {
                    NotificationBadge.Value = null;
                }

                ServiceFactory.Instance.Resolve<ShopFacade>().TrackShopEvent("shop_info_button_click", null, null, null);

                ServiceFactory.Instance.Resolve<InfoButtonFacade>().ShowInfoPopup(_productData.StoreProductId);
            }
        }

        public void TrackStoreProductDisplayEvent(StoreProductType productType, string productId, string price, int availableCount)
        {
            // Converts the product type to its string form before passing it to the shop facade
            // along with the current title.
            string productTypeAsString = StoreProductViewData.ProductTypeToString(productType);

            ServiceFactory.Instance.Resolve<ShopFacade>().TrackStoreProductDisplayEvent(productTypeAsString,
                productId, price, Title.Value, availableCount);
        }
    }
}
