/*
 * Turns the player's store inventory into view data for the store screens and runs purchases of
 * the two product kinds. Tab and product lists are built from the inventory's store items: stores
 * are sorted, filtered by whether they still show any product, and each active product is mapped
 * to a view-data object whose callbacks lead back into the purchase methods. Conversion purchases
 * check payment items locally before calling the store service. Transaction purchases pass through
 * a chain of service and mobile-store callbacks. Both kinds end in shared handling that closes UI
 * layers, tracks shop analytics and opens the rewards popup on success.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Util;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Branevia.DataStructures;
using Branevia.DataStructures.Utilities;
using Branevia.DataStructures.Utilities.Sorting;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;
using Branevia.Pepe.Battle.Common;


namespace Branevia.Pepe.Core.PepePlatform.Facade.Store
{
  public class StoreFacade
  {
    /// <summary>
    /// Set just before a conversion or transaction purchase is handed to the store service, and
    /// left at that product afterwards.
    /// </summary>
    public GIBaseProduct CurrentProduct { get; private set; }
    public static string StaticReatomizerStoreId = "23c6843a-2b40-1c38-415c-bae5ad4f5951";

    /// <summary>
    /// Expression-bodied, so the service is resolved again from the client services on every access
    /// rather than cached.
    /// </summary>
    private static IStoreService _storeService => ServiceFactory.Instance.Resolve<ClientServices>().Get<IStoreService>();
    private static IMobileStoreService _mobileStoreService => ServiceFactory.Instance.Resolve<ClientServices>().Get<IMobileStoreService>();

    /// <summary>Used to set an action triggered after finishing the product purchase.</summary>
    private Action<PurchaseTransactionResult> _callback;

    private const string _storeRewardRankUpLocalizationKey = "store_reward_character_rank_up";
    private const string _storeRewardUnlockLocalizationKey = "store_reward_character_unlock";
    private const string _storeRewardMaxRankLocalizationKey = "char_screen_rank_max";

    /// <summary>
    /// Each lazy dependency is resolved from the service factory on the first access to its Value,
    /// not when the facade is constructed.
    /// </summary>
    private readonly LazyObject<InventoryFacade> _inventoryFacade;
    private readonly LazyObject<AssetFacade> _assetFacade;
    private readonly LazyObject<LiveOpsEventFacade> _liveOpsEventFacade;
    private readonly LazyObject<CharacterFacade> _characterFacade;
    private readonly LazyObject<LocalizationService> _localizationService;
    private readonly LazyObject<IGameItemService> _gameItemService;

    public StoreFacade()
    {
      _inventoryFacade = new LazyObject<InventoryFacade>(ServiceFactory.Instance.Resolve<InventoryFacade>);
      _assetFacade = new LazyObject<AssetFacade>(ServiceFactory.Instance.Resolve<AssetFacade>);
      _liveOpsEventFacade = new LazyObject<LiveOpsEventFacade>(ServiceFactory.Instance.Resolve<LiveOpsEventFacade>);
      _characterFacade = new LazyObject<CharacterFacade>(ServiceFactory.Instance.Resolve<CharacterFacade>);
      _localizationService = new LazyObject<LocalizationService>(ServiceFactory.Instance.Resolve<LocalizationService>);
      // Resolved as the concrete BaseGameItemService registration but used through the
      // IGameItemService interface.
      _gameItemService = new LazyObject<IGameItemService>(() => ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>());
    }

    #region Store

    /// <summary>
    /// Appends to the caller's list without clearing it. Stores are ordered by priority and then by
    /// name, and a store is left out when it is null, is the offerwall, or has no active product.
    /// </summary>
    public void GetStoreTabList(IList<StoreViewData> list)
    {
      using (var pooledList = PooledList<PlayerItemStore>.Get())
      {
        _inventoryFacade.Value.GetItemsByType(EPlayerItemType.Store, pooledList);
        // Sorts with a merge sort, which is stable, so stores that compare equal keep the order
        // the inventory returned.
        pooledList.Sort(StoreComparison, SortingAlgorithms.MergeSort);
        for (int i = 0; i < pooledList.Count; i++)
        {
          if (IsValidStore(pooledList[i]))
          {
            list.Add(FromPlayerItemStore(pooledList[i]));
          }
        }
      }
    }

    /// <summary>
    /// Orders by ascending priority, then by ordinal name. For example, priorities 1 and 2 put the
    /// priority-1 store first; two priority-3 stores named "B" and "A" come out as "A", "B".
    /// </summary>
    private static int StoreComparison(PlayerItemStore a, PlayerItemStore b)
    {
      int priorityComparison = a.Priority.CompareTo(b.Priority);

      if (priorityComparison == 0) // If priorities are the same, sorting by store name
      {
        return string.CompareOrdinal(a.Name, b.Name);
      }

      return priorityComparison;
    }

    /// <summary>
    /// Tab visibility depends on live-ops event state through HasActiveStoreProducts, so a store
    /// can appear or vanish as events change state.
    /// </summary>
    private bool IsValidStore(PlayerItemStore playerItemStore)
    {
      if (playerItemStore == null) return false;

      // Making sure if it's a store we want to show.
      if (playerItemStore.StoreIdentifier == EStoreIdentifier.Offerwall) return false;

      // Making sure the Store has content.
      return HasActiveStoreProducts(playerItemStore);
    }

    /// <summary>
    /// Missing names fall back to a visible placeholder text, and missing banner texts fall back to
    /// an empty string, so neither is passed to Localize when null.
    /// </summary>
    private StoreViewData FromPlayerItemStore(PlayerItemStore playerItemStore)
    {
      string storeName = playerItemStore.Name != null ? _localizationService.Value.Localize(playerItemStore.Name) : "*NULL STORE NAME*";
      EBannerType bannerType = playerItemStore.BannerType;
      string bannerText = playerItemStore.BannerText != null ? _localizationService.Value.Localize(playerItemStore.BannerText) : string.Empty;
      Func<int> getStoreRemainingTimeFunc = null;
      // For timer banners the store's countdown is borrowed from the product whose offer has the
      // least time remaining. This builds the store's full product list, including its event data,
      // just to read those timers.
      if (playerItemStore.BannerType == EBannerType.Timer)
      {
        // Negative value marks that no timed product has been seen yet.
        int minRemainingTime = -1;
        using (PooledList<StoreProductViewData> storeProductList = PooledList<StoreProductViewData>.Get())
        {
          GetStoreProductList(playerItemStore.PlayerItemId, storeProductList);
          for (int i = 0; i < storeProductList.Count; i++)
          {
            if (storeProductList[i].GetOfferRemainingTimeFunc != null)
            {
              int currentRemainingTime = storeProductList[i].GetOfferRemainingTimeFunc.Invoke();

              // Keeps the smallest remaining time and its function. With product timers of 120 and
              // 45, the store ends up with the 45 function. A 0 also wins and later clears the
              // banner.
              if (minRemainingTime < 0 || minRemainingTime > currentRemainingTime)
              {
                minRemainingTime = currentRemainingTime;
                getStoreRemainingTimeFunc = storeProductList[i].GetOfferRemainingTimeFunc;
              }
            }
          }
        }

        // No product in this store has associated time.
        if (minRemainingTime <= 0)
        {
          bannerType = EBannerType.None;
          getStoreRemainingTimeFunc = null;
        }
      }
      var notificationBadgeManager = Business.Manager.NotificationBadge.NotificationBadgeManager.Instance;
      // Badge value is looked up by the store's player item id.
      int notificationBadgeValue = notificationBadgeManager.GetNotificationValue<Business.Manager.NotificationBadge.StoreNotificationBadgeNode>(playerItemStore.PlayerItemId);
      StoreViewData data = new StoreViewData
      {
        StoreId = playerItemStore.PlayerItemId,
        StoreName = storeName,
        BannerType = bannerType,
        BannerText = bannerText,
        BannerColor = playerItemStore.BannerColor,
        NotificationValue = notificationBadgeValue,
        GetStoreRemainingTimeFunc = getStoreRemainingTimeFunc,
        StoreIdentifier = playerItemStore.StoreIdentifier,
      };
      return data;
    }
    #endregion Store

    #region Store Products

    /// <summary>
    /// Appends to the caller's list. Products are the active ones for the store, in reverse of
    /// their stored order. Those whose base product is missing produce null view data and are
    /// skipped. The cast throws if the id resolves to an item that is not a store.
    /// </summary>
    public void GetStoreProductList(string storeId, IList<StoreProductViewData> list)
    {
      PlayerItemStore playerStore = (PlayerItemStore)_inventoryFacade.Value.GetItemByPlayerItemId(storeId);
      using (var pooledList = PooledList<StoreProduct>.Get())
      {
        GetActiveStoreProductsNonAlloc(playerStore, pooledList);
        pooledList.Reverse();
        for (int i = 0; i < pooledList.Count; i++)
        {
          StoreProductViewData productViewData = FromStoreProduct(pooledList[i]);
          if (productViewData != null)
          {
            list.Add(productViewData);
          }
        }
      }
    }

    /// <summary>
    /// Returns null when the base product is missing so callers can drop the entry. Event-specific
    /// fields are added on top of the regular setup only when a store offer event is tied to the
    /// product's tag.
    /// </summary>
    private StoreProductViewData FromStoreProduct(StoreProduct storeProduct)
    {
      GIBaseProduct baseProduct = storeProduct.BaseProduct;

      if (baseProduct == null)
      {
        Debug.LogError("[StoreFacade::SetupStoreProductViewData] BaseProduct is null for StoreProduct with Description: '" + storeProduct.Description + "'");
        return null;
      }

      var productViewData = new StoreProductViewData();
      SetupStoreProductViewData(productViewData, storeProduct);

      // Events
      GIStoreOfferEvent eventGameItem = _liveOpsEventFacade.Value.GetEventForProductTag(storeProduct.Tag);
      if (eventGameItem != null)
      {
        SetupEventStoreProductViewData(productViewData, storeProduct, eventGameItem);
      }

      return productViewData;
    }

    /// <summary>
    /// Fills every regular field of the view data, including the purchase and can-purchase
    /// callbacks, which capture the base product and run against live inventory each time they are
    /// called.
    /// </summary>
    private void SetupStoreProductViewData(StoreProductViewData productViewData, StoreProduct storeProduct)
    {
      GIBaseProduct baseProduct = storeProduct.BaseProduct;

      // Preparing Background
      string backgroundAssetPath = _assetFacade.Value.GetMappedAssetUnityPath(storeProduct.Tag, storeProduct.AssetsMap, EAssetType.Background, string.Empty);

      // Preparing Texts
      string titleLocalizationKey = LocalizationFacade.GetLocalizationKey(baseProduct, storeProduct, "TITLE", _assetFacade.Value, EAssetType.TitleKey);
      // Name and description stay empty when no localization key is found, rather than localizing
      // an empty key.
      string name = string.Empty;
      if (!string.IsNullOrEmpty(titleLocalizationKey))
      {
        name = _localizationService.Value.Localize(titleLocalizationKey);
      }

      string descriptionLocalizationKey = LocalizationFacade.GetLocalizationKey(baseProduct, storeProduct, "DESCRIPTION", _assetFacade.Value, EAssetType.DescriptionKey);
      string description = string.Empty;
      if (!string.IsNullOrEmpty(descriptionLocalizationKey))
      {
        description = _localizationService.Value.Localize(descriptionLocalizationKey);
      }

      // Preparing Main Icon
      string mainIconUrl = storeProduct.BaseProduct.IconUrl;
      // A bundled asset path is looked up only when the product has no icon URL, so exactly one of
      // the two icon fields is filled.
      string mainIconAssetPath = string.IsNullOrEmpty(mainIconUrl) ? _assetFacade.Value.GetMappedAssetUnityPath(baseProduct, EAssetType.Icon, "Assets/UI/Textures/Shop/") : string.Empty;

      // Setup Store Product Type and Button Text
      StoreProductType productType;
      // Anything that is neither a transaction nor a conversion product is tagged as an offerwall
      // product.
      if (baseProduct is GITransactionProduct)
      {
        productType = StoreProductType.TransactionProduct;
      }
      else if (baseProduct is GIConversionProduct)
      {
        productType = StoreProductType.ConversionProduct;
      }
      else // Default case
      {
        productType = StoreProductType.OfferwallProduct;
      }

      string costText = _storeService.GetCost(baseProduct);

      // Cost
      GIBaseItem costGameItem = null;
      // Only conversion products have payment items. The first payment decides the displayed cost
      // item.
      GIConversionProduct conversionProduct = baseProduct as GIConversionProduct;
      if (conversionProduct != null)
      {
        var payments = _storeService.GetPaymentItems(conversionProduct);
        if (payments != null && payments.Count > 0)
        {
          costGameItem = _gameItemService.Value.GetGameItemById<GIBaseItem>(payments[0].ItemId);

          // Prepend owned quantity for Materials
          if (costGameItem is GIMaterial)
          {
            string ownedQuantityStr = _inventoryFacade.Value.GetItemQuantity(costGameItem.Id).ToString();
            // Materials show owned versus required: owning 12 against a cost text of "30" gives
            // "12 / 30".
            costText = ownedQuantityStr + " / " + costText;
          }
        }
      }

      // Reward
      int quantityPurchasedItems = baseProduct.PurchasedItems != null ? baseProduct.PurchasedItems.Count : 0;
      // Reward icon choice: a single purchased item wins; otherwise the reward reference is used
      // only when it holds exactly one item, either one guaranteed with no possibles or one
      // possible with no guaranteed. Any other mix leaves the reward item null.
      GIQuantifiedGameItemReference purchasedItem = quantityPurchasedItems > 0 ? baseProduct.PurchasedItems[0] : null;
      GIBaseItem rewardGameItem = null;

      if (purchasedItem != null && quantityPurchasedItems == 1)
      {
        rewardGameItem = _gameItemService.Value.GetGameItemById<GIBaseItem>(purchasedItem.ItemId);
      }
      else
      {
        int possibleAmountItems = baseProduct.RewardReference != null && baseProduct.RewardReference.PossibleItems != null ? baseProduct.RewardReference.PossibleItems.Length : 0;
        int guaranteedAmountItems = baseProduct.RewardReference != null && baseProduct.RewardReference.GuaranteedItems != null ? baseProduct.RewardReference.GuaranteedItems.Length : 0;

        if (possibleAmountItems == 0 && guaranteedAmountItems == 1)
        {
          rewardGameItem = baseProduct.RewardReference.GuaranteedItems[0].GetGameItem();
        }

        if (rewardGameItem == null && possibleAmountItems == 1 && guaranteedAmountItems == 0)
        {
          rewardGameItem = baseProduct.RewardReference.PossibleItems[0].GetGameItem();
        }
      }

      // Amount text comes from the first purchased item even when there are several, and is empty
      // when there is none.
      string rewardText = purchasedItem == null ? string.Empty : purchasedItem.Amount.ToString();

      // Notification Badge
      var notificationBadgeManager = Business.Manager.NotificationBadge.NotificationBadgeManager.Instance;
      int productNotificatoinBadge = notificationBadgeManager.GetNotificationValue<Business.Manager.NotificationBadge.ProductNotificationBadgeNode>(baseProduct.Id);

      // Evaluated each time it is invoked, so the result follows current inventory rather than the
      // state at build time.
      productViewData.CanPurchaseFunc = () =>
      {
        return CanPurchaseProduct(baseProduct);
      };
      productViewData.PurchaseProductAction = (System.Action callback) =>
      {
        return PurchaseProduct(baseProduct, callback);
      };
      productViewData.StoreProductId = storeProduct.BaseProduct.Id;
      productViewData.BackgroundAssetPath = backgroundAssetPath;
      productViewData.MainIconUrl = mainIconUrl;
      productViewData.MainIconAssetPath = mainIconAssetPath;
      productViewData.Name = name;
      productViewData.ItemName = storeProduct.BaseProduct.Name;
      productViewData.Description = description;
      productViewData.ProductType = productType;
      productViewData.CostItem = costGameItem;
      productViewData.CostAmount = costText;
      productViewData.RewardItem = rewardGameItem;
      productViewData.RewardAmount = rewardText;
      productViewData.NotificationValue = productNotificatoinBadge;
      // The -1 values mean the count is not known, and they stay that way when no single reward
      // item was found.
      productViewData.AmountOwned = -1;
      productViewData.MaxPossibleAmountOwned = -1;
      productViewData.CharacterQuality = 0;
      productViewData.IsMaxQualityCharacter = false;
      productViewData.IsUnlockedCharacter = false;
      if (rewardGameItem != null)
      {
        if (rewardGameItem.Type == GameItemType.CharacterPiece)
        {
          CharacterDataInfo charData = _characterFacade.Value.GetCharacterByCharPieceId(rewardGameItem.Id);
          productViewData.AmountOwned = charData.Pieces;
          productViewData.IsUnlockedCharacter = charData.Unlocked;
          productViewData.CharacterQuality = charData.Quality;
          CharacterQualityModel qualityModel = new CharacterQualityModel(charData);
          productViewData.IsMaxQualityCharacter = qualityModel.IsAtMaxQuality;
          // The target is the pieces needed to rank up for an unlocked character, otherwise the
          // pieces needed to unlock it.
          productViewData.MaxPossibleAmountOwned = charData.Unlocked ? charData.PiecesToUpgradeQuality() : charData.PiecesToUnlock();
        }
        else
        {
          PlayerItem playerItem = _inventoryFacade.Value.GetItem(rewardGameItem.Id);
          // Items not present in the inventory count as zero owned.
          productViewData.AmountOwned = playerItem != null ? playerItem.Quantity : 0;
          productViewData.MaxPossibleAmountOwned = -1;
        }
      }


    }

    /// <summary>
    /// Adds the live-ops offer data. The timer function is set only while the player's event counts
    /// down to its next state change. Badge and ribbon texts stay empty when the event defines no
    /// such merchandising.
    /// </summary>
    private void SetupEventStoreProductViewData(StoreProductViewData productViewData, StoreProduct storeProduct, GIStoreOfferEvent eventGameItem)
    {
      // Preparing Texts
      string originalPrice = _liveOpsEventFacade.Value.GetOriginalPrice(storeProduct.BaseProduct.Id);
      int remainingPurchases = _liveOpsEventFacade.Value.GetRemainingPurchases(storeProduct);

      // Buy Area - Timer
      var limitedTimeEvent = _liveOpsEventFacade.Value.GetPlayerEventForProductTag(storeProduct.Tag);
      // The lambda captures the player event and asks the live-ops facade on each call, so the
      // displayed time keeps moving without rebuilding the view data.
      Func<int> getSaleRemainingTimeFunc =
          limitedTimeEvent.IsCountingDownToChangeState() ?
          (() => _liveOpsEventFacade.Value.GetTimeRemainingToChangeState(limitedTimeEvent)) :
          (Func<int>)null;


      // Preparing Badge
      StoreBadge badge = eventGameItem.GetMerchandising<StoreBadge>();
      string badgeAssetPath = string.Empty;
      string badgeText = string.Empty;
      if (badge != null)
      {
        badgeAssetPath = _assetFacade.Value.GetMerchandisingAsset(badge, EAssetType.Model);
        string badgeDescriptionLocalizationKey = LocalizationFacade.GetLocalizationKey(badge, "DESCRIPTION", _assetFacade.Value, EAssetType.DescriptionKey);
        badgeText = _localizationService.Value.Localize(badgeDescriptionLocalizationKey);
      }

      // Preparing Ribbon
      StoreRibbon limitedTimeRibbon = eventGameItem.GetMerchandising<StoreRibbon>();
      string limitedTimeRibbonAssetPath = string.Empty;
      string limitedTimeRibbonText = string.Empty;
      if (limitedTimeRibbon != null)
      {
        limitedTimeRibbonAssetPath = _assetFacade.Value.GetMerchandisingAsset(limitedTimeRibbon, EAssetType.Icon);
        string ribbonDescriptionLocalizationKey = LocalizationFacade.GetLocalizationKey(limitedTimeRibbon, "DESCRIPTION", _assetFacade.Value, EAssetType.DescriptionKey);
        limitedTimeRibbonText = _localizationService.Value.Localize(ribbonDescriptionLocalizationKey);
      }

      productViewData.OriginalPrice = originalPrice;
      // Zero or fewer remaining purchases is treated as no purchase limit.
      productViewData.IsLimitedPurchase = remainingPurchases > 0;
      productViewData.RemainingPurchases = remainingPurchases;
      productViewData.GetOfferRemainingTimeFunc = getSaleRemainingTimeFunc;
      productViewData.BadgeAssetPath = badgeAssetPath;
      productViewData.BadgeText = badgeText;
      productViewData.RibbonAssetPath = limitedTimeRibbonAssetPath;
      productViewData.RibbonText = limitedTimeRibbonText;
    }

    /// <summary>
    /// Only conversion products are checked against payment items; any other product type reports
    /// purchasable.
    /// </summary>
    private bool CanPurchaseProduct(GIBaseProduct baseProduct)
    {
      GIConversionProduct conversionProduct = baseProduct as GIConversionProduct;
      if (conversionProduct != null)
      {
        var payments = _storeService.GetPaymentItems(conversionProduct);
        return CanPurchase(payments);
      }

      return true;
    }

    #endregion Store Products

    #region General

    /// <summary>
    /// False when the id resolves to no store.
    /// </summary>
    private bool IsGemStore(string playerItemStoreId)
    {
      PlayerItemStore playerItemStore = _inventoryFacade.Value.GetItemByPlayerItemId<PlayerItemStore>(playerItemStoreId);
      return playerItemStore != null && playerItemStore.StoreIdentifier == EStoreIdentifier.Gems;
    }

    /// <summary>
    /// Fires the gem-store interstitial trigger only when the opened store is the gem store; other
    /// stores do nothing.
    /// </summary>
    public void NotifyStoreIsOpening(string playerItemStoreId)
    {
      if (IsGemStore(playerItemStoreId))
      {
        Business.UI.LeanplumInterstitial.Trigger(Business.UI.LeanplumInterstitial.LeanplumInterstitialTrigger.OpenGemStore);
      }
    }

    /// <summary>
    /// True when the recipe checker reports at least one required store element the player lacks.
    /// </summary>
    public bool HasStoreLinkElements([NotNull]List<GIQuantifiedGameItemReference> storePayments)
    {
      var ingredients = GetRequiredItemsList(storePayments);
      var missingElements = RecipeChecker.GetInsufficientStoreElements(ingredients);
      return missingElements.Count > 0;
    }

    public bool HasStoreLinkElements([NotNull]GIRecipe recipe)
    {
      var ingredients = GetRequiredItemsList(recipe);
      var missingElements = RecipeChecker.GetInsufficientStoreElements(ingredients);
      return missingElements.Count > 0;
    }

    /// <summary>
    /// Uses a pooled list so the check allocates no new ingredient list.
    /// </summary>
    public bool CanPurchase([NotNull]List<GIQuantifiedGameItemReference> storePayments)
    {
      using (var tempIngredients = PooledList<RecipeIngredient>.Get())
      {
        GetRequiredItemsListNonAlloc(storePayments, tempIngredients);
        return RecipeChecker.CanPurchase(tempIngredients);
      }
    }

    public IList<RecipeIngredient> GetRequiredItemsList([NotNull]IList<GIQuantifiedGameItemReference> storePayments)
    {
      var list = new List<RecipeIngredient>();
      GetRequiredItemsListNonAlloc(storePayments, list);
      return list;
    }

    public IList<RecipeIngredient> GetRequiredItemsList([NotNull]GIRecipe recipe)
    {
      var list = new List<RecipeIngredient>();
      GetRequiredItemsListNonAlloc(recipe, list);
      return list;
    }

    /// <summary>
    /// Appends to the given list without clearing it.
    /// </summary>
    public void GetRequiredItemsListNonAlloc(IList<GIQuantifiedGameItemReference> storePayments, IList<RecipeIngredient> list)
    {
      for (int i = 0; i < storePayments.Count; ++i)
      {
        list.Add(storePayments[i].RecipeIngredient);
      }
    }

    public void GetRequiredItemsListNonAlloc(GIRecipe recipe, IList<RecipeIngredient> list)
    {
      for (int i = 0; i < recipe.Ingredients.Count; i++)
      {
        list.Add(recipe.Ingredients[i]);
      }
    }

    /// <summary>
    /// Returns false without contacting the store service when payments can't be covered. In that
    /// case it either links to the store for the missing items or starts a resource search. Only
    /// when the payments are affordable does it record CurrentProduct and start the service
    /// purchase.
    /// </summary>
    public bool PurchaseConversionProduct(GIConversionProduct product, Action<PurchaseConversionProductResult, object> callback)
    {
      List<GIQuantifiedGameItemReference> items = GetPaymentItems(product);
      if (items != null && !CanPurchase(items))
      {
        StoreLinkFacade storeLinkFacade = ServiceFactory.Instance.Resolve<StoreLinkFacade>();
        if (storeLinkFacade.NeedLinkToStore(items))
        {
          storeLinkFacade.LinkToStore(items);
        }
        else
        {
          using (var dict = PooledDictionary<string, int>.Get())
          {
            for (int i = 0; i < items.Count; i++)
            {
              GIQuantifiedGameItemReference item = items[i];
              // Item id maps to required amount; if the same item appears twice, the later amount
              // overwrites the earlier.
              dict[item.ItemId] = item.Amount;
            }

            ServiceFactory.Instance.Resolve<ResourceSearchFacade>().FindResources(dict);
          }
        }

        return false;
      }

      CurrentProduct = product;
      _storeService.PurchaseConversionProduct(product, callback);
      return true;
    }

    /// <summary>
    /// Starts the chain: service start, then this class's start callback, then the mobile store
    /// purchase, then the service finish, and finally the end callback. The caller's callback is
    /// kept in the shared field for the last step.
    /// </summary>
    public void PurchaseTransactionProduct(GITransactionProduct product, PlayerItemStore store, Action<PurchaseTransactionResult> callback)
    {
      CurrentProduct = product;
      _callback = callback;
      _storeService.StartPurchaseTransactionProduct(product, store, StartPurchaseCallback);
    }

    /// <summary>
    /// A failed service start skips the mobile store and reports straight to the stored callback.
    /// </summary>
    private void StartPurchaseCallback(PurchaseTransactionResult result)
    {
      if (result.ServiceResult.Success)
      {
        result.PriceReferences = _storeService.GetPriceTier(result.Product.PriceReference);
        // Price tier is stored on the result so the end step can confirm the same tier with the
        // mobile store.
        _mobileStoreService.PurchaseProduct(result.PriceReferences, (purchase) => { PurchaseProductCallback(purchase, result); });
      }
      else
      {
        _callback.Invoke(result);
      }
    }

    /// <summary>
    /// The mobile purchase is kept on the result even on failure, so the caller can read its
    /// transaction data.
    /// </summary>
    private void PurchaseProductCallback(MobilePurchase purchase, PurchaseTransactionResult result)
    {
      result.MobilePurchaseResult = purchase;

      if (purchase.Success)
      {
        _storeService.FinishPurchaseTransactionProduct(purchase, result, (transactionResult) => { EndPurchaseCallback(result, transactionResult); });
      }
      else
      {
        _callback.Invoke(result);
      }
    }

    /// <summary>
    /// Confirms the purchase with the mobile store only after the service has finished the
    /// transaction, then attaches the finish result before reporting.
    /// </summary>
    private void EndPurchaseCallback(PurchaseTransactionResult result, PurchaseTransactionProductResult transactionResult)
    {
      _mobileStoreService.ConfirmPurchaseProduct(result.PriceReferences);
      result.ServiceFinishResult = transactionResult;
      _callback.Invoke(result);
    }

    #endregion General

    #region Interface Wrapper

    public PlayerItemStore GetStoreByName(string storeName)
    {
      // Null or empty names return null without asking the service.
      return string.IsNullOrEmpty(storeName) ? null : _storeService.GetStoreByName(storeName);
    }

    public PlayerItemStore GetStoreByIdentifier(EStoreIdentifier identifier)
    {
      return _storeService.GetStoreByIdentifier(identifier);
    }


    public GIBaseProduct GetProduct(string productId)
    {
      return _storeService.GetProduct(productId);
    }

    public string GetCost(GIBaseProduct product)
    {
      return _storeService.GetCost(product);
    }

    /// <summary>
    /// The mobile store's localized price of the product's price tier.
    /// </summary>
    public string GetProductPrice(GITransactionProduct product)
    {
      return _mobileStoreService.GetPrice(_storeService.GetPriceTier(product.PriceReference));
    }
    /// <summary>
    /// Free when there is no payment item or the first payment's amount is zero or less. A product
    /// with no payments returns true.
    /// </summary>
    public bool IsFree(GIConversionProduct product)
    {
      using (var paymentList = PooledList<GIQuantifiedGameItemReference>.Get())
      {
        GetPaymentItemsNonAlloc(product, paymentList);
        var firstPayment = paymentList.Count > 0 ? paymentList[0] : null;
        return firstPayment == null || firstPayment.Amount <= 0;
      }
    }

    public List<GIQuantifiedGameItemReference> GetPaymentItems(GIConversionProduct conversionProduct)
    {
      var list = new List<GIQuantifiedGameItemReference>();
      GetPaymentItemsNonAlloc(conversionProduct, list);
      return list;
    }

    /// <summary>
    /// Copies the service's payment list into the given list, appending to what is already there.
    /// </summary>
    public void GetPaymentItemsNonAlloc(GIConversionProduct conversionProduct, IList<GIQuantifiedGameItemReference> list)
    {
      var cache = _storeService.GetPaymentItems(conversionProduct);
      for (int i = 0; i < cache.Count; i++)
      {
        list.Add(cache[i]);
      }
    }

    #endregion Interface Wrapper

    #region Private Methods

    /// <summary>
    /// Matches by reference equality against every store's original products, returning the first
    /// hit or null; event filtering is not applied.
    /// </summary>
    public StoreProduct GetStoreProduct(GIBaseProduct productGameItem)
    {
      using (var products = PooledList<StoreProduct>.Get())
      {
        GetAllOriginalStoreProductsNonAlloc(products);
        for (int j = 0; j < products.Count; j++)
        {
          if (products[j].BaseProduct == productGameItem)
          {
            return products[j];
          }
        }

        return null;
      }
    }

    public void GetAllOriginalStoreProductsNonAlloc(List<StoreProduct> list)
    {
      // Stores are taken from the inventory; non-store entries in that list are skipped by the
      // type check.
      List<PlayerItem> playerStores = _inventoryFacade.Value.GetItemsByType(EPlayerItemType.Store);

      for (int i = 0; i < playerStores.Count; i++)
      {
        PlayerItemStore playerStore = playerStores[i] as PlayerItemStore;

        if (playerStore != null)
        {
          for (int j = 0; j < playerStore.OriginalProducts.Count; j++)
          {
            list.Add(playerStore.OriginalProducts[j]);
          }
        }
      }
    }

    /// <summary>
    /// Maps every store in the inventory to its event-filtered product list, including stores whose
    /// list is empty.
    /// </summary>
    public Dictionary<PlayerItem, List<StoreProduct>> GetAllActiveStoreProducts()
    {
      Dictionary<PlayerItem, List<StoreProduct>> dict = new Dictionary<PlayerItem, List<StoreProduct>>();

      List<PlayerItem> playerStores = _inventoryFacade.Value.GetItemsByType(EPlayerItemType.Store);
      for (int i = 0; i < playerStores.Count; i++)
      {
        PlayerItemStore playerStore = playerStores[i] as PlayerItemStore;

        if (playerStore == null) continue;

        List<StoreProduct> storeProducts = GetActiveStoreProducts(playerStore);
        dict.Add(playerStore, storeProducts);
      }

      return dict;
    }

    public List<StoreProduct> GetActiveStoreProducts(PlayerItemStore store)
    {
      var list = new List<StoreProduct>();
      GetActiveStoreProductsNonAlloc(store, list);
      return list;
    }

    public bool HasActiveStoreProducts(PlayerItemStore playerItemStore)
    {
      using (var list = PooledList<StoreProduct>.Get())
      {
        GetActiveStoreProductsNonAlloc(playerItemStore, list);
        return list.Count > 0;
      }
    }

    /// <summary>
    /// Filters a store's original products by live-ops events. A product with no matching event is
    /// always kept. When the first store offer event whose tags include the product's tag is found,
    /// the product is hidden in two cases: the event is not ended and replaces the tag, or the
    /// event is ended and does not replace it.
    /// </summary>
    public void GetActiveStoreProductsNonAlloc(PlayerItemStore store, IList<StoreProduct> result)
    {
      if (store == null || store.OriginalProducts == null)
      {
        return;
      }

      //Get all active products in liveops events that could be replacing a Store.OriginalProduct.
      var liveOpsEvents = _inventoryFacade.Value.GetItemsByType(EPlayerItemType.LiveOpsEvent);
      using (var productOfferEvents = PooledList<PlayerItemStoreOfferEvent>.Get())
      {
        for (int i = 0; i < liveOpsEvents.Count; i++)
        {
          PlayerItemStoreOfferEvent storeOfferEvent = liveOpsEvents[i] as PlayerItemStoreOfferEvent;
          if (storeOfferEvent != null)
          {
            productOfferEvents.Add(storeOfferEvent);
          }
        }

        // Loop over Store.OriginalProduct
        for (int i = 0; i < store.OriginalProducts.Count; i++)
        {
          StoreProduct originalProduct = store.OriginalProducts[i];
          PlayerItemStoreOfferEvent currentStoreOfferEvent = null;
          GIStoreOfferEvent giStoreOfferEvent = null;

          // Loop and find if an Event has the same Original Tag that the Store Product.
          for (int j = 0; j < productOfferEvents.Count; j++)
          {
            PlayerItemStoreOfferEvent item = productOfferEvents[j];
            // Match test checks only the product's tag against each event's tags; the first
            // matching event stops the search.
            giStoreOfferEvent = item.GetGameItem<GIStoreOfferEvent>();
            if (giStoreOfferEvent.HasProductTag(originalProduct.Tag))
            {
              currentStoreOfferEvent = item;
              break;
            }
          }

          // Default case: add the product
          bool add = true;

          // Event exists: we need to check the Active Tags ("Should Replace Originals") with the associated state
          if (currentStoreOfferEvent != null)
          {
            // Example: an event in any state other than End that replaces tag "X" hides "X". After
            // the event ends, the same product shows again. A product whose tag only appears in
            // the event is shown until the event ends.
            ELiveOpsEventState currentState = currentStoreOfferEvent.GetCurrentState();
            bool eventShouldReplaceProduct = giStoreOfferEvent.ReplacesProductTag(originalProduct.Tag);

            // Store Products with no Event Specified are just to be shown while and after the event is Active.
            if (currentState != ELiveOpsEventState.End && eventShouldReplaceProduct)
            {
              // case: Event Active   , Should Replace -> DONT ADD
              add = false;
            }

            // Event Specified: a product with no replace tag is finished, don't add it.
            else if (currentState == ELiveOpsEventState.End && !eventShouldReplaceProduct)
            {
              // case: Event Ended   , Should NOT Replace -> DONT ADD
              add = false;
            }
          }

          // Product is ok, Add it.
          if (add)
          {
            result.Add(originalProduct);
          }

        }
      }
    }

    /// <summary>
    /// True only when the first purchased item resolves to a crate game item; a missing or empty
    /// purchased list returns false.
    /// </summary>
    public bool IsCrateReward(GIBaseProduct product)
    {
      if (product.PurchasedItems == null || product.PurchasedItems.Count == 0 || product.PurchasedItems[0] == null) return false;
      var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
      var item = gameItemFacade.GetGameItemById(product.PurchasedItems[0].ItemId);
      return item != null && item.Type == GameItemType.Crate;
    }

    /// <summary>
    /// Starts a purchase of either product type and shows the loading blocker. It returns false
    /// only when a conversion product can't be afforded. An unrecognized product type is logged,
    /// yet the click is still tracked, the blocker is still shown and the method still returns
    /// true.
    /// </summary>
    public bool PurchaseProduct(GIBaseProduct product, Action onPurchaseEnded)
    {
      var shopFacade = Frictionless.ServiceFactory.Instance.Resolve<ShopFacade>();
      GIConversionProduct conversionProduct = product as GIConversionProduct;
      if (conversionProduct != null)
      {
        Action<PurchaseConversionProductResult, object> callback = (result, data) => { OnConversionProductPurchased(result, data, onPurchaseEnded); };
        bool enoughResources = PurchaseConversionProduct(conversionProduct, callback);
        if (!enoughResources)
        {
          shopFacade.TrackShopEvent("not_enough_resources");
          return false;
        }
      }
      else
      {
        GITransactionProduct transactionProduct = product as GITransactionProduct;
        if (transactionProduct != null)
        {
          Action<PurchaseTransactionResult> callback = (result) => { OnTransactionProductPurchased(result, onPurchaseEnded); };
          PurchaseTransactionProduct(transactionProduct, shopFacade.CurrentStore, callback);
        }
        else
        {
          Debug.LogError("Can't buy product. Couldn't identify its type.");
        }
      }
      // Tracked after the purchase has been started, for both product kinds.
      shopFacade.TrackShopEvent("click_buy", transactionId: string.Empty, productId: product.Id, productPrice: GetCost(product));

      UIManager.Instance.ChangeState("BLOCKER_LOADING");
      return true;
    }

    /// <summary>
    /// Closes the purchase UI before handling the result. It then records analytics and, only on
    /// success, opens the rewards popup built from the service's finish log.
    /// </summary>
    private void OnTransactionProductPurchased(PurchaseTransactionResult result, Action onPurchaseEnded)
    {
      OnProductPurchased(result.Success, onPurchaseEnded);

      StoreResultHandler handler = new StoreResultHandler();
      handler.HandleTransactionResult(result);

      // Analytics
      ShopFacade shopFacade = ServiceFactory.Instance.Resolve<ShopFacade>();
      // The transaction id falls back to a fixed placeholder when the mobile purchase gave none.
      string transactionId = result.MobilePurchaseResult.Transaction ?? "NO_DATA";
      if (result.Success)
      {
        Business.UI.LeanplumInterstitial.TriggerIapPurchase(transactionId);
        shopFacade.TrackShopEvent("transaction_success");
      }
      else
      {
        shopFacade.TrackShopEvent("transaction_fail", transactionId: transactionId);
      }
      shopFacade.UpdateStoreContext();

      if (result.Success)
      {
        // Opening the Store Rewards.
        var storeRewardsData = GetPurchasedData(result.Product, result.ServiceFinishResult.Log);
        UIManager.Instance.ChangeState("STORE_REWARDS_POPUP", storeRewardsData);
      }
    }

    /// <summary>
    /// Both log overloads reduce to the same purchased and rewarded item lists.
    /// </summary>
    private StorePurchasedItemGroupData GetPurchasedData(GIBaseProduct transactionProduct, TransactionProductLog log)
    {
      return GetPurchasedData(transactionProduct, log.PurchasedItems, log.RewardedItems);
    }

    private StorePurchasedItemGroupData GetPurchasedData(GIBaseProduct conversionProduct, PurchaseConversionLog log)
    {
      return GetPurchasedData(conversionProduct, log.PurchasedItems, log.RewardedItems);
    }

    /// <summary>
    /// Title falls back in order: the product title, then the product's title localization key,
    /// then its raw name. Whichever is chosen is then localized. Purchased and rewarded items are
    /// sorted into character and material groups in that order.
    /// </summary>
    private StorePurchasedItemGroupData GetPurchasedData(GIBaseProduct product, IList<GIQuantifiedGameItemReference> purchasedItems, IList<GIItemDropEntity> rewardedItems)
    {
      string title = product.ProductTitle;
      if (string.IsNullOrEmpty(title))
      {
        title = LocalizationFacade.GetLocalizationKey(product, "TITLE", _assetFacade.Value, EAssetType.TitleKey);
        if (string.IsNullOrEmpty(title))
        {
          title = product.Name;
        }
      }
      string localizedTitle = _localizationService.Value.Localize(title);

      bool hasSpecialReveal = product.HasSpecialReveal;
      using (var characters = PooledList<StorePurchasedCharacterData>.Get())
      using (var materials = PooledList<StorePurchasedMaterialData>.Get())
      {
        for (int i = 0; i < purchasedItems.Count; i++)
        {
          GIQuantifiedGameItemReference purchasedItemRef = purchasedItems[i];
          AddIntoPurchasedList(purchasedItemRef.ItemId, purchasedItemRef.Amount, characters, materials);
        }

        for (int i = 0; i < rewardedItems.Count; i++)
        {
          GIItemDropEntity rewardedItemRef = rewardedItems[i];
          AddIntoPurchasedList(rewardedItemRef.ItemId, rewardedItemRef.Amount, characters, materials);
        }

        return new StorePurchasedItemGroupData(localizedTitle, hasSpecialReveal, characters, materials, product.Id);
      }
    }

    /// <summary>
    /// Characters and character pieces both end up in the character group, with a piece resolved to
    /// its owning character. Everything else is treated as a material.
    /// </summary>
    private void AddIntoPurchasedList(string itemId, int amount,
      ICollection<StorePurchasedCharacterData> characters,
      ICollection<StorePurchasedMaterialData> materials)
    {
      GIBaseItem item = _gameItemService.Value.GetGameItemById<GIBaseItem>(itemId);
      GICharacter character = item as GICharacter;
      if (character == null)
      {
        GICharacterPiece charPiece = item as GICharacterPiece;
        if (charPiece == null)
        {
          materials.Add(GetPurchasedMaterialData(item, amount));
        }
        else
        {
          character = _gameItemService.Value.GetGameItemById<GICharacter>(charPiece.CharacterId);
          characters.Add(GetPurchasedCharacterData(character, amount));
        }
      }
      else
      {
        characters.Add(GetPurchasedCharacterData(character, amount));
      }
    }

    /// <summary>
    /// The message reads unlock when the character can be unlocked, otherwise rank up when it can
    /// be upgraded, otherwise empty. A negative piece requirement shows the max-rank text instead
    /// of a number.
    /// </summary>
    private StorePurchasedCharacterData GetPurchasedCharacterData(GICharacter character, int amount)
    {
      CharacterDataInfo characterDataInfo = _characterFacade.Value.GetCharacterByGameItemId(character.Id);
      string characterName = _localizationService.Value.GetLocalizedCharacterName(character.Name);
      string unlockOrActivateMessage = characterDataInfo.CanUnlock ? _localizationService.Value.Localize(_storeRewardUnlockLocalizationKey) : characterDataInfo.CanUpgradeQuality ? _localizationService.Value.Localize(_storeRewardRankUpLocalizationKey) : string.Empty;
      int piecesRequired = characterDataInfo.Unlocked ? characterDataInfo.PiecesToUpgradeQuality() : characterDataInfo.PiecesToUnlock();
      string piecesRequiredMessage = piecesRequired >= 0 ? piecesRequired.ToString() : _localizationService.Value.Localize(_storeRewardMaxRankLocalizationKey);

      StorePurchasedCharacterData data = new StorePurchasedCharacterData
      {
        Character = character,
        CharacterName = characterName,
        Rarity = (int)characterDataInfo.GameItem.Rarity,
        PiecesReceived = amount,
        PiecesOwned = characterDataInfo.Pieces,
        PiecesRequired = piecesRequired,
        PiecesRequiredMessage = piecesRequiredMessage,
        UnlockOrActivateMessage = unlockOrActivateMessage
      };

      return data;
    }

    private StorePurchasedMaterialData GetPurchasedMaterialData(GIModel material, int amount)
    {
      StorePurchasedMaterialData data = new StorePurchasedMaterialData
      {
        MaterialGameItem = material,
        Amount = amount
      };

      return data;
    }

    /// <summary>
    /// Mirrors the transaction handler: it closes the UI, handles the result, and tracks success or
    /// failure. On failure, a local product-limit error refreshes the store context. On success, it
    /// opens the rewards popup for the product named in the conversion log.
    /// </summary>
    private void OnConversionProductPurchased(PurchaseConversionProductResult result, object resultData, Action onPurchaseEnded)
    {
      OnProductPurchased(result.Success, onPurchaseEnded);

      StoreResultHandler handler = new StoreResultHandler();
      handler.HandleConversionResult(result, resultData);

      // Analytics
      string transactionId = result.Log.Id ?? "NO_DATA";
      ShopFacade shopFacade = ServiceFactory.Instance.Resolve<ShopFacade>();

      if (result.Success)
      {
        Business.UI.LeanplumInterstitial.Trigger(Business.UI.LeanplumInterstitial.LeanplumInterstitialTrigger.ConversionProductPurchaseSuccess);
        shopFacade.TrackShopEvent("conversion_success", transactionId: transactionId);
        shopFacade.UpdateStoreContext();
      }
      else
      {
        shopFacade.TrackShopEvent("conversion_fail", transactionId: transactionId);
        CheckAvailablePurchasesFail(result);
      }
      shopFacade.UpdateStoreContext();

      if (result.Success)
      {
        // Opening the Store Rewards.
        GIBaseProduct product = _gameItemService.Value.GetGameItemById<GIBaseProduct>(result.Log.ProductId);
        var storeRewardsData = GetPurchasedData(product, result.Log);
        UIManager.Instance.ChangeState("STORE_REWARDS_POPUP", storeRewardsData);
      }
    }

    /// <summary>
    /// Only the local product-limit error triggers this extra store-context refresh.
    /// </summary>
    private static void CheckAvailablePurchasesFail(PurchaseConversionProductResult result)
    {
      if (result.CustomError == global::Pepe.Client.Services.Transport.error.TECustomErrorType.PepeLocalProductLimitReached)
        ServiceFactory.Instance.Resolve<ShopFacade>().UpdateStoreContext();
    }

    /// <summary>
    /// On failure both UI layers are disabled, on success only the second one. The caller's end
    /// action runs last when given.
    /// </summary>
    private void OnProductPurchased(bool success, Action onPurchaseEnded)
    {
      // Leave tap guard open if sth went wrong.
      if (!success)
      {
        UIManager.Instance.DisableLayer(1);
      }
      UIManager.Instance.DisableLayer(6);
      // Dequeue loading screen
      if (onPurchaseEnded != null)
      {
        onPurchaseEnded.Invoke();
      }
    }
    #endregion
  }
}
