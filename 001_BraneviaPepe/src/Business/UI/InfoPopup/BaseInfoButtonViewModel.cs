/*
 * Fills an info popup's data bindings from a store product and its reward info, for bound views to
 * read. Subclasses first call Reset and ResetButtons. They then call SetupStoreProductView,
 * SetupPurchaseLimit and SetupEventElements, and pass OnRewardInfoReceived as the callback for a
 * reward lookup. Two kinds of state carry over between calls: the limited-time clock, which OnHide
 * disposes, and the reward lists that each reward callback rebuilds. When EnableAutoPopupExpansion
 * is set, reward results also switch the animator's "tri_column" flag.
 */
using System;
using System.Collections.Generic;
using Frictionless;
using UnityEngine;
using Branevia.UI.Base;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Common.Util.UI;

namespace Branevia.Pepe.Business.UI.InfoPopup
{
    /// <summary>
    /// Subclasses must supply OnPrimaryAction. SetPopupExpanded needs an Animator on the same
    /// GameObject as this component.
    /// </summary>
    public abstract class BaseInfoButtonViewModel : ViewModel
    {
        #region BINDINGS
        public PropertyBinding<bool> ShakeRewardsTriggerParameter   = new PropertyBinding<bool>();
        public PropertyBinding<bool> UnshakeRewardsTriggerParameter = new PropertyBinding<bool>();

        public PropertyBinding<string>        HeaderText          = new PropertyBinding<string>();
        public PropertyBinding<bool>          HasBodyImage        = new PropertyBinding<bool>();
        public PropertyBinding<bool>          HasBodyText         = new PropertyBinding<bool>();
        public PropertyBinding<bool>          IsSpriteBodyImage   = new PropertyBinding<bool>();
        public PropertyBinding<string>        BodyImagePath       = new PropertyBinding<string>();
        public PropertyBinding<Sprite>        BodyImage           = new PropertyBinding<Sprite>();
        public PropertyBinding<string>        PngImageUrl         = new PropertyBinding<string>();
        public PropertyBinding<EInfoPopupImageType> BodyImageType = new PropertyBinding<EInfoPopupImageType>();
        public PropertyBinding<string>        BodyText            = new PropertyBinding<string>();

        public PropertyBinding<bool>          IsTimedEvent        = new PropertyBinding<bool>();

        public PropertyBinding<bool>          IsLimitedOffer        = new PropertyBinding<bool>();
        public PropertyBinding<bool>          IsCostAMaterial       = new PropertyBinding<bool>();
        public PropertyBinding<string>        PurchaseLimitText     = new PropertyBinding<string>();

        public PropertyBinding<string>        TimeLimitLabel        = new PropertyBinding<string>();
        public PropertyBinding<string>        Timer                 = new PropertyBinding<string>();

        public PropertyBinding<bool>          HasPossibleRewards    = new PropertyBinding<bool>();
        public PropertyBinding<List<RewardInfoItem>> PossibleRewards = new PropertyBinding<List<RewardInfoItem>>();

        public PropertyBinding<bool>          HasGuaranteedRewards  = new PropertyBinding<bool>();
        public PropertyBinding<List<RewardInfoItem>> GuaranteedRewards = new PropertyBinding<List<RewardInfoItem>>();

        public PropertyBinding<bool>          HasJackpotRewards     = new PropertyBinding<bool>();
        public PropertyBinding<List<RewardInfoItem>> JackpotRewards = new PropertyBinding<List<RewardInfoItem>>();

        /// <summary>
        /// Backing list for OneGuaranteedRewards. InitList clears and refills it on each reward
        /// callback rather than allocating a new one, so the same instance is published every time.
        /// </summary>
        private List<List<RewardInfoItem>>     _oneGuaranteedRewards = null;

        public PropertyBinding<bool>          HasOneGuaranteedRewards  = new PropertyBinding<bool>();
        public PropertyBinding<List<List<RewardInfoItem>>> OneGuaranteedRewards = new PropertyBinding<List<List<RewardInfoItem>>>();
        public PropertyBinding<bool>          HasNoPossibleRewards  = new PropertyBinding<bool>();
        public PropertyBinding<bool>          HasNoGuaranteedRewards   = new PropertyBinding<bool>();
        public PropertyBinding<bool>          IsRewardLoaded = new PropertyBinding<bool>();

        /// <summary>
        /// Built as a new list on every non-null reward callback. It gathers odds groups in the
        /// order guaranteed, one-guaranteed, possible, jackpot, and skips empty categories.
        /// </summary>
        private List<RewardInfoChanceGroup>     _rewardOdds = null;
        public PropertyBinding<List<RewardInfoChanceGroup>> RewardOdds  = new PropertyBinding<List<RewardInfoChanceGroup>>();

        public PropertyBinding<Sprite>        CostIconBinding = new PropertyBinding<Sprite>();
        public PropertyBinding<string>    Price      = new PropertyBinding<string>();
        public PropertyBinding<bool>      PrimaryButtonInteractable  = new PropertyBinding<bool>();
        public PropertyBinding<bool>      EnableConversionButton  = new PropertyBinding<bool>();
        public PropertyBinding<bool>      EnableTransactionButton  = new PropertyBinding<bool>();


        #endregion
        #region CONVARS

        #endregion
        #region PROPERTIES

        /// <summary>
        /// When true, OnRewardInfoReceived sets the tri_column layout: it expands only if possible
        /// rewards exist, and collapses when the reward info is null.
        /// </summary>
        public bool EnableAutoPopupExpansion { get; set; }

        #endregion

        #region INSPECTOR REFERENCES
        /// <summary>
        /// The defaults can be overridden per instance in the inspector. SetupPurchaseLimit
        /// localizes both keys each time it runs.
        /// </summary>
        [Header("Localization Keys")]
        [SerializeField]
        private string _purchaseLimitLabelLocKey = "ui_info_button_purchase_limit";
        [SerializeField]
        private string _timeLimitLabelLocKey     = "store_tag_limited_time";
        #endregion
        #region REGULAR ATTRIBUTES

        /// <summary>
        /// The player's event for the product tag, whose countdown drives _limitedTimeClock.
        /// </summary>
        private PlayerItemLiveOpsEvent _playerItemLimitedTimeEvent;
        /// <summary>
        /// Writes the countdown into Timer and calls OnTimerEnded when it finishes. It is replaced
        /// in SetupEventElements and disposed in OnHide.
        /// </summary>
        private AutomaticClockHelper _limitedTimeClock;
        /// <summary>
        /// Resolved on the first non-null reward info and cached for later callbacks.
        /// </summary>
        private RewardInjection _rewardInjection;

        #endregion

        #region METHODS

        /// <summary>
        /// Disposing and nulling the clock releases the countdown of the hidden popup. The next
        /// SetupEventElements call then starts from a clean slate.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();

            if (_limitedTimeClock != null)
            {
                _limitedTimeClock.Dispose();
                _limitedTimeClock = null;
            }
        }

        /// <summary>
        /// Clears flags, texts, image data and price so a reused instance shows nothing from the
        /// previous product. The reward list bindings keep their values; only their flags and
        /// RewardOdds are cleared.
        /// </summary>
        public virtual void Reset()
        {
            HasNoGuaranteedRewards.Value =  false;
            HasNoPossibleRewards.Value =  false;
            HasPossibleRewards.Value = false;
            HasGuaranteedRewards.Value = false;
            HasOneGuaranteedRewards.Value = false;
            HasJackpotRewards.Value = false;
            IsRewardLoaded.Value = false;
            HasBodyImage.Value = false;
            HasBodyText.Value = false;
            IsLimitedOffer.Value = false;
            IsTimedEvent.Value = false;
            IsSpriteBodyImage.Value = false;
            BodyImage.Value = null;
            BodyImagePath.Value = null;
            CostIconBinding.Value = null;
            BodyText.Value = null;
            Timer.Value = null;
            PurchaseLimitText.Value = null;
            TimeLimitLabel.Value = null;
            Price.Value = null;
            HeaderText.Value = null;
            _playerItemLimitedTimeEvent = null;
            BodyImageType.Value = EInfoPopupImageType.None;
            PngImageUrl.Value = null;
            // ResetButtons is virtual, so a subclass override runs from here as well.
            ResetButtons();
            RewardOdds.Value = null;
        }

        public virtual void ResetButtons()
        {
            EnableConversionButton.Value = false;
            EnableTransactionButton.Value = false;
            IsCostAMaterial.Value = false;
        }

        /// <summary>
        /// A GIBaseProduct with a non-empty ProductTitle uses that title; any other item uses its
        /// Name. The localized result is upper-cased, so a localized "Gold Crate" becomes "GOLD
        /// CRATE".
        /// </summary>
        public void SetHeader(GIModel item,LocalizationService localizationService)
        {
            GIBaseProduct product = item as GIBaseProduct;
            if (product != null && !String.IsNullOrEmpty(product.ProductTitle))
            {
                HeaderText.Value = localizationService.Localize(product.ProductTitle).ToUpper();
            }
            else
            {
            HeaderText.Value = localizationService.Localize(item.Name).ToUpper();
            }
        }

        /// <summary>
        /// The key comes from the item's "INFORMATION_BUTTON" localization key if it has one.
        /// Otherwise the key is built from its name: item name "crate_gold" gives
        /// "crate_gold_info_button_desc". A key with no localized text yields an empty body.
        /// </summary>
        public void SetBodyText(ILocalizableItem localizableItem, LocalizationService localizationService, AssetFacade assetFacade)
        {
            string bodyTextKey = localizableItem.GetLocalizationKey("INFORMATION_BUTTON");
            if (String.IsNullOrEmpty(bodyTextKey))
            {
                bodyTextKey = localizableItem.ItemName + "_info_button_desc";
            }

            BodyText.Value = localizationService.HasLocalizedText(bodyTextKey) ? localizationService.Localize(bodyTextKey) : string.Empty;
            // An empty localized string also turns the body off, not only a missing key.
            HasBodyText.Value = BodyText.Value != string.Empty;
        }

        /// <summary>
        /// A product without an IconUrl gets a bundle image path, looked up under the shop textures
        /// folder. A product with a URL is handed to SetPngImage instead.
        /// </summary>
        public void SetBodyImage(GIBaseProduct product,AssetFacade assetFacade)
        {
            if (String.IsNullOrEmpty(product.IconUrl))
            {
                // The type is set even if the path lookup returns empty; HasBodyImage then stays
                // false.
                BodyImageType.Value = EInfoPopupImageType.BundleRawImage;

                string bodyImagePath = assetFacade.GetMappedAssetUnityPath(product,
                EAssetType.Icon, "Assets/UI/Textures/Shop/");

                HasBodyImage.Value = !String.IsNullOrEmpty(bodyImagePath);
                IsSpriteBodyImage.Value = false;
                BodyImagePath.Value = bodyImagePath;
            }
            else
            {
                SetPngImage(product.IconUrl);
            }

        }

        /// <summary>
        /// An empty URL only clears HasBodyImage and returns, leaving BodyImageType and PngImageUrl
        /// as they were.
        /// </summary>
        public void SetPngImage(string iconUrl)
        {
            HasBodyImage.Value = !String.IsNullOrEmpty(iconUrl);

            if (!HasBodyImage.Value)
            {
                return;
            }

            BodyImageType.Value = EInfoPopupImageType.PngImage;
            PngImageUrl.Value = iconUrl;
        }

        /// <summary>
        /// Zero or fewer remaining purchases turn IsLimitedOffer off, but the text is still
        /// formatted. For example, 3 remaining gives the localized label, a space and "3".
        /// </summary>
        public void SetupPurchaseLimit(StoreProduct product, LiveOpsEventFacade eventFacade, LocalizationService localizationService)
        {
            int remainingPurchasePerAccount = eventFacade.GetRemainingPurchases(product);
            IsLimitedOffer.Value = remainingPurchasePerAccount > 0;
            PurchaseLimitText.Value = String.Format("{0} {1}", localizationService.Localize(_purchaseLimitLabelLocKey), remainingPurchasePerAccount);
            // Set whether or not the product has a timed event; visibility is governed by
            // IsTimedEvent.
            TimeLimitLabel.Value = localizationService.Localize(_timeLimitLabelLocKey);
        }

        /// <summary>
        /// Fills the header, body, image and price, then chooses the purchase button. A conversion
        /// product with a first payment item of amount above 0 enables the conversion button. A
        /// transaction product enables the transaction button. Any other type enables neither.
        /// </summary>
        public void SetupStoreProductView(StoreProduct storeProduct, 
                                                LocalizationService localizationService, 
                                                AssetFacade assetFacade, 
                                                StoreFacade storeFacade)
        {
            SetHeader(storeProduct.BaseProduct,localizationService);
            SetBodyText(storeProduct.BaseProduct, localizationService, assetFacade);
            SetBodyImage(storeProduct.BaseProduct, assetFacade);
            Price.Value = storeFacade.GetCost(storeProduct.BaseProduct);
            PrimaryButtonInteractable.Value = true;
            bool hasZeroCost = false;
            bool isConversionButton = storeProduct.BaseProduct.Type == GameItemType.ConversionProduct;
            if(isConversionButton)
            {
                GIConversionProduct conversionProduct = storeProduct.BaseProduct as GIConversionProduct;
                List<GIQuantifiedGameItemReference> paymentItems = storeFacade.GetPaymentItems(conversionProduct);
                // Only the first payment item counts, both for the cost icon and for the zero-cost
                // check.
                GIQuantifiedGameItemReference paymentItem = paymentItems.Count > 0 ? paymentItems[0] : null;

                if (paymentItem != null)
                {
                    GIBaseItem paymentGameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(paymentItem.ItemId, GameItemType.Unknown);
                    IsCostAMaterial.Value = paymentGameItem is GIMaterial;

                    // The icon loads asynchronously; CostIconBinding is filled later in
                    // OnCostIconLoaded.
                    assetFacade.LoadIcon(paymentGameItem,
                    (assetHandle) => OnCostIconLoaded(assetHandle), Branevia.Pepe.Common.Assets.AssetFacade.EIconType.Small);                    
                }


                // A missing payment item or an amount of 0 makes the product count as free here,
                // for example amount 0 turns the conversion button off.
                hasZeroCost = paymentItem == null || paymentItem .Amount <= 0;
            }
            EnableConversionButton.Value = isConversionButton && !hasZeroCost;
            // hasZeroCost is only computed for conversion products, so for transaction products
            // this depends on the type alone.
            EnableTransactionButton.Value = storeProduct.BaseProduct.Type == GameItemType.TransactionProduct && !hasZeroCost;            
        }

        /// <summary>
        /// A Texture2D asset is wrapped in a new sprite through AssetFacade. Any other asset is
        /// cast to Sprite, and that cast yields null for non-sprite assets.
        /// </summary>
        private void OnCostIconLoaded(IAssetHandle obj)
        {
            CostIconBinding.Value = obj.Asset is Texture2D ? 
            ServiceFactory.Instance.Resolve<AssetFacade>().CreateSprite(obj) : obj.Asset as Sprite;
        }

        /// <summary>
        /// Allocates on first use and clears afterwards, so the caller's field keeps a single list
        /// instance.
        /// </summary>
        private void InitList<T>(ref List<T> list)
        {
            if (list == null)
            {
                list = new List<T>();
            }
            else
            {
                list.Clear();
            }
        }
        /// <summary>
        /// Null info marks rewards as not loaded, collapses the popup if auto expansion is on, and
        /// leaves the other reward bindings untouched. Otherwise, reward-injection updates keyed by
        /// the info's Id replace the info. Each category is then published with its flags, and the
        /// odds are collected along the way.
        /// </summary>
        public void OnRewardInfoReceived(RewardInfoList rewardInfo)
        {

            if (rewardInfo == null)
            {
                IsRewardLoaded.Value = false;

                if(EnableAutoPopupExpansion)
                {
                    SetPopupExpanded(false);
                }
                return;
            }
            if (_rewardInjection == null)
            {
                _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
            }

            // Everything below reads the updated info, not the object that was received.
            rewardInfo = _rewardInjection.GetUpdatedRewards(rewardInfo.Id, rewardInfo);
            
            InitList(ref _oneGuaranteedRewards);
            _rewardOdds = new List<RewardInfoChanceGroup>();
            // Set to true on every successful load.
            UnshakeRewardsTriggerParameter.Value = true;

            IsRewardLoaded.Value = true;
            GuaranteedRewards.Value = rewardInfo.Guaranteed;
            // A null list and an empty list both count as no guaranteed rewards.
            HasGuaranteedRewards.Value = rewardInfo.Guaranteed != null && rewardInfo.Guaranteed.Count > 0;
            if(HasGuaranteedRewards.Value && rewardInfo.GuaranteedOdds != null){
                _rewardOdds.Add(rewardInfo.GuaranteedOdds);
            }

            HasOneGuaranteedRewards.Value = rewardInfo.OneGuaranteed != null && rewardInfo.OneGuaranteed.Count > 0;
            // The source list is published first and then replaced by the internal copy when it
            // has groups.
            OneGuaranteedRewards.Value = rewardInfo.OneGuaranteed;
            if(HasOneGuaranteedRewards.Value)
            {
                InitList(ref _oneGuaranteedRewards);

                foreach (List<RewardInfoItem> group in rewardInfo.OneGuaranteed)
                {
                    _oneGuaranteedRewards.Add(group);
                }

                OneGuaranteedRewards.Value = _oneGuaranteedRewards;
                _rewardOdds.AddRange(rewardInfo.OneGuaranteedOdds);
            }

            // True only when both guaranteed kinds are empty. For example, no guaranteed items but
            // two one-guaranteed groups gives false.
            HasNoGuaranteedRewards.Value = !(HasGuaranteedRewards.Value || HasOneGuaranteedRewards.Value);

            PossibleRewards.Value = rewardInfo.Possible;
            HasPossibleRewards.Value = rewardInfo.Possible != null && rewardInfo.Possible.Count > 0;
            if(HasPossibleRewards.Value && rewardInfo.PossibleOdds != null){
                _rewardOdds.Add(rewardInfo.PossibleOdds);
            }
            // The exact inverse of HasPossibleRewards, so a null or empty Possible list sets it.
            HasNoPossibleRewards.Value = !HasPossibleRewards.Value;

            JackpotRewards.Value = rewardInfo.Jackpot;
            HasJackpotRewards.Value = rewardInfo.Jackpot != null && rewardInfo.Jackpot.Count > 0;
            if(HasJackpotRewards.Value && rewardInfo.JackpotOdds != null){
                _rewardOdds.Add(rewardInfo.JackpotOdds);
            }

            if (EnableAutoPopupExpansion)
            {
                // Expanded to three columns only when there are possible rewards to show.
                SetPopupExpanded(HasPossibleRewards.Value);
            }

            // Published last, once all groups have been gathered. Each call publishes a new list
            // instance.
            RewardOdds.Value = _rewardOdds;
        }

        /// <summary>
        /// A product counts as timed only if its tag maps to a store-offer event with a duration
        /// and it has a base product. The clock starts only while the player's event is counting
        /// down to its next state. When the countdown ends, OnTimerEnded closes the popup layer.
        /// </summary>
        public void SetupEventElements(StoreProduct storeProduct, LiveOpsEventFacade eventFacade)
        {
            GIStoreOfferEvent offerEvent = eventFacade.GetEventForProductTag(storeProduct.Tag);
            IsTimedEvent.Value = offerEvent != null && offerEvent.HasDuration;

            if (!IsTimedEvent.Value || storeProduct.BaseProduct == null)
            {
                return;
            }

            _playerItemLimitedTimeEvent = eventFacade.GetPlayerEventForProductTag(storeProduct.Tag);

            if (_playerItemLimitedTimeEvent.IsCountingDownToChangeState())
            {
                IsTimedEvent.Value = true;

                // The previous clock is disposed first so that two clocks never write to Timer.
                if (_limitedTimeClock != null)
                {
                    _limitedTimeClock.Dispose();
                    _limitedTimeClock = null;
                }

                _limitedTimeClock = new AutomaticClockHelper(Timer, OnTimerEnded);
                // The starting value comes from the facade for the player's event, and the clock
                // counts down from there.
                float timeRemaining = eventFacade.GetTimeRemainingToChangeState(_playerItemLimitedTimeEvent);
                _limitedTimeClock.SetRemainingTime(timeRemaining);
                _limitedTimeClock.Start();
            }

        }

        /// <summary>
        /// Writes the animator's "tri_column" bool only when it differs from the current value.
        /// </summary>
        public void SetPopupExpanded(bool expanded)
        {
            Animator popup = GetComponent<Animator>();

            if(popup.GetBool("tri_column") != expanded)
            {
                popup.SetBool("tri_column", expanded);
            }
        }


        public abstract void OnPrimaryAction();

        /// <summary>
        /// Disables the whole POPUP layer when the limited-time countdown runs out.
        /// </summary>
        public void OnTimerEnded()
        {
            UIManager.Instance.DisableLayer((int)eLayers.POPUP);
        }
        #endregion
    }
}
