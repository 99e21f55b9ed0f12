/*
 * Answers store and UI questions about the player's live-ops events, all read from
 * LiveOpsEventService. GetPlayerEventsNonAlloc is the central filter: with a concrete state it
 * keeps events in that state, and with Unknown it keeps events that have not ended and still have
 * time left. Most lookups build on it, picking events by the kind of game item they hold (store
 * offers, campaigns, carousels, gacha) or by the merchandising they contain, and return the first
 * match or null. Helpers turn offer limits and event dates into remaining purchase counts and
 * seconds left.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade {
  public class LiveOpsEventFacade {
    private readonly LazyObject<LiveOpsEventService> _liveOpsEventService;

    public LiveOpsEventFacade() {
      // Resolve is passed as a method, not called here, so resolving the service is left to
      // LazyObject.
      _liveOpsEventService = new LazyObject<LiveOpsEventService>(ServiceFactory.Instance.Resolve<LiveOpsEventService>);
    }

    /// <summary>
    /// Appends to list without clearing it, so callers can reuse a buffer; if the service returns
    /// null the list is left unchanged.
    /// </summary>
    public void GetPlayerEventsNonAlloc(ELiveOpsEventState eventState, IList<PlayerItemLiveOpsEvent> list) {
      List<PlayerItemLiveOpsEvent> playerEvents = _liveOpsEventService.Value.GetPlayerEvents();
      if (playerEvents == null) {
        return;
      }
      for (int i = 0; i < playerEvents.Count; i++) {
        PlayerItemLiveOpsEvent playerEvent = playerEvents[i];
        if (eventState != ELiveOpsEventState.Unknown) {
          if (playerEvent.GetCurrentState() != eventState) {
            continue;
          }
        } else {
          // Unknown means every live event: ended ones and ones whose change time has passed are
          // dropped, while negative results from GetTimeRemainingToChangeState are not zero, so
          // those events stay.
          if (playerEvent.GetCurrentState() == ELiveOpsEventState.End) {
            continue;
          }
          if (GetTimeRemainingToChangeState(playerEvent) == 0) {
            continue;
          }
        }
        list.Add(playerEvent);
      }
    }

    public List<PlayerItemLiveOpsEvent> GetCarouselEvents() {
      List<PlayerItemLiveOpsEvent> carouselEvents = new List<PlayerItemLiveOpsEvent>();
      List<PlayerItemLiveOpsEvent> playerEvents = GetPlayerEvents();
      for (int i = 0; i < playerEvents.Count; i++) {
        PlayerItemLiveOpsEvent playerEvent = playerEvents[i];
        // Keeps only events that hold a GICarouselEvent game item.
        GICarouselEvent carouselEvent = playerEvent.GetGameItem<GICarouselEvent>();
        if (carouselEvent == null) {
          continue;
        }
        carouselEvents.Add(playerEvent);
      }
      return carouselEvents;
    }

    //-------------------------------------------------------------------------
    // GENERIC
    //-------------------------------------------------------------------------

    public List<PlayerItemLiveOpsEvent> GetPlayerEvents(ELiveOpsEventState eventState = ELiveOpsEventState.Unknown) {
      // Allocates a new list per call; code that runs often can pass its own buffer to
      // GetPlayerEventsNonAlloc instead.
      List<PlayerItemLiveOpsEvent> list = new List<PlayerItemLiveOpsEvent>();
      GetPlayerEventsNonAlloc(eventState, list);
      return list;
    }

    private List<T> GetPlayerEventGameItems<T>(ELiveOpsEventState eventState = ELiveOpsEventState.Unknown)
      where T : GILiveOpsEvent {
      List<T> list = new List<T>();
      GetPlayerEventGameItemsNonAlloc(eventState, list);
      return list;
    }

    private void GetPlayerEventGameItemsNonAlloc<T>(ELiveOpsEventState eventState, IList<T> list)
      where T : GILiveOpsEvent {
      List<PlayerItemLiveOpsEvent> playerEvents = GetPlayerEvents(eventState);
      for (int i = 0; i < playerEvents.Count; i++) {
        // Events without a game item of type T are skipped, so the result can be shorter than the
        // event list.
        T ev = playerEvents[i].GetGameItem<T>();
        if (ev == null) {
          continue;
        }
        list.Add(ev);
      }
    }

    public List<T> GetPlayerMerchandisings<T>(ELiveOpsEventState eventState = ELiveOpsEventState.Unknown)
      where T : Merchandising {
      List<T> list = new List<T>();
      List<GILiveOpsEvent> liveOpsEvents = GetPlayerEventGameItems<GILiveOpsEvent>(eventState);
      for (int i = 0; i < liveOpsEvents.Count; i++) {
        // Takes at most one merchandising of type T from each live event.
        T merchandising = liveOpsEvents[i].GetMerchandising<T>();
        if (merchandising == null) {
          continue;
        }
        list.Add(merchandising);
      }
      return list;
    }

    public PlayerItemLiveOpsEvent GetPlayerEventFromMerchandising(Merchandising merchandising) {
      List<PlayerItemLiveOpsEvent> playerEvents = GetPlayerEvents();
      for (int i = 0; i < playerEvents.Count; i++) {
        PlayerItemLiveOpsEvent playerEvent = playerEvents[i];
        // The first live event whose game item contains the merchandising is returned; null if
        // none does.
        GILiveOpsEvent liveOpsEvent = playerEvent.GetGameItem<GILiveOpsEvent>();
        if (liveOpsEvent.Contains(merchandising)) {
          return playerEvent;
        }
      }
      return null;
    }

    //-------------------------------------------------------------------------
    // STORE OFFER
    //-------------------------------------------------------------------------
    
    [CanBeNull]
    public GIStoreOfferEvent GetEventForProductTag(string productTag) {
      // Reads the service list directly, not through GetPlayerEvents, so ended or expired events
      // can match too; the first offer with the tag is returned.
      List<PlayerItemLiveOpsEvent> playerEvents = _liveOpsEventService.Value.GetPlayerEvents();
      for (int i = 0; i < playerEvents.Count; i++) {
        GIStoreOfferEvent storeOfferEvent = playerEvents[i].GetGameItem<GIStoreOfferEvent>();
        if (storeOfferEvent != null && storeOfferEvent.HasProductTag(productTag)) {
          return storeOfferEvent;
        }
      }

      return null;
    }
    
    /// <summary>
    /// Only live events are searched, and campaign ids are compared with ordinal string equality.
    /// </summary>
    [CanBeNull]
    public PlayerItemLiveOpsEvent GetPlayerEventByCampaignId(string campaignId) {
      List<PlayerItemLiveOpsEvent> playerEvents = GetPlayerEvents();
      for (int i = 0; i < playerEvents.Count; i++) {
        GICampaignEvent campaignEvent = playerEvents[i].GetGameItem<GICampaignEvent>();
        if (campaignEvent != null && campaignEvent.CampaignId == campaignId) {
          return playerEvents[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Matches a live offer for which the given tag yields a non-empty replacement product tag.
    /// </summary>
    [CanBeNull]
    public GIStoreOfferEvent GetEventForReplacementProductTag(string replacementProductTag) {
      List<GIStoreOfferEvent> playerEvents = GetPlayerEventGameItems<GIStoreOfferEvent>();
      for (int i = 0; i < playerEvents.Count; i++) {
        GIStoreOfferEvent storeOfferEvent = playerEvents[i];
        if (storeOfferEvent != null && !string.IsNullOrEmpty(storeOfferEvent.GetReplacementProductTagForProductTag(replacementProductTag))) {
          return storeOfferEvent;
        }
      }
      return null;
    }

    /// <summary>
    /// Procura o evento que tem uma oferta com a tag de produto informada.
    /// </summary>
    [CanBeNull]
    public PlayerItemLiveOpsEvent GetPlayerEventForProductTag(string productTag) {
      // Same search as GetEventForProductTag, but returns the owning player event instead of its
      // offer.
      List<PlayerItemLiveOpsEvent> playerEvents = _liveOpsEventService.Value.GetPlayerEvents();
      for (int i = 0; i < playerEvents.Count; i++) {
        GIStoreOfferEvent storeOfferEvent = playerEvents[i].GetGameItem<GIStoreOfferEvent>();
        if (storeOfferEvent != null && storeOfferEvent.HasProductTag(productTag)) {
          return playerEvents[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Busca o número de compras disponíveis a um produto do Store_Products. Caso não exista, retornará -1, que significa infinito.
    /// </summary>
    /// <param name="product">Produto da Store_Products</param>
    /// <returns>Número de compras disponíveis a um produto do Store_Products. Caso não exista, retornará -1, que significa infinito.</returns>
    public int GetRemainingPurchases(StoreProduct product) {
      // Only a positive maximum counts as a limit. Example: maximum 3 with 1 purchase recorded
      // gives 2.
      GIStoreOfferEvent storeOfferEvent = GetEventForProductTag(product.Tag);
      if (storeOfferEvent != null) {
        int maxPurchases = storeOfferEvent.GetMaxPurchasesForProductTag(product.Tag);
        if (maxPurchases > 0) {
          return Mathf.Abs(maxPurchases - GetPurchasesCount(product.ModelReferenceId));
        }
      }

      return -1;// -1 = infinite purchases
    }

    private static int GetPurchasesCount(string productId) {
      // Purchases are counted under the product's ModelReferenceId; a missing item or one of
      // another type counts as 0.
      PlayerItemPaymentCounter playerItem = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(productId) as PlayerItemPaymentCounter;
      int count = playerItem != null ? playerItem.Value : 0;
      return count;
    }

    public int GetTimeRemainingToChangeState(PlayerItemLiveOpsEvent playerEvent) {
      long endDate = playerEvent.GetDateToChangeState();
      if (endDate < 0) {
        return (int)endDate; // cast is ok, because ELiveOpsEventState can only assume these negative values. There is no way having endDate lower than -1 due to these constraints
      }
      GlobalTimeFacade globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
      // Both values are in milliseconds; the result is truncated to whole seconds. Example:
      // endDate 90,500 ms after now gives 90.
      long timeRemaining = endDate - globalTimeFacade.ServerTime();
      if (timeRemaining <= 0) { // player locale time should not be ahead of server time, but if so, makes no sense he has time remaining for something
        return 0;
      }
      return (int)(timeRemaining / 1000f);
    }

    public string GetOriginalPrice(string productId) {
      // Returns the store service's price string for the product as given.
      string price = ServiceFactory.Instance.Resolve<ClientServices>().Get<IStoreService>().GetProductPrice(productId);
      return price;
    }
    //-------------------------------------------------------------------------
    // INTERSTITIAL
    //-------------------------------------------------------------------------

    public void ConfirmInterstitialAppearance(Interstitial interstitial) {
      // An interstitial that belongs to no live event is ignored; otherwise the service is told
      // that event's item id.
      PlayerItemLiveOpsEvent playerItemEvent = GetPlayerEventFromMerchandising(interstitial);
      if (playerItemEvent == null) {
        return;
      }
      ServiceFactory.Instance.Resolve<LiveOpsEventService>().ConfirmInterstitialAppearance(playerItemEvent.ItemId);
    }

    //-------------------------------------------------------------------------
    // GACHA
    //-------------------------------------------------------------------------

    public PlayerItemGachaEvent GetPlayerEventForGachaTag(string gachaTag) {
      List<PlayerItemLiveOpsEvent> playerEvents = GetPlayerEvents();
      for (int i = 0; i < playerEvents.Count; i++) {
        // Only PlayerItemGachaEvent instances are considered; the first whose gacha tags include
        // gachaTag is returned.
        PlayerItemGachaEvent playerGachaEvent = playerEvents[i] as PlayerItemGachaEvent;
        if (playerGachaEvent != null) {
          GIGachaEvent gachaEvent = playerGachaEvent.GetGameItem<GIGachaEvent>();
          if (gachaEvent.GachaTags.Contains(gachaTag)) {
            return playerGachaEvent;
          }
        }
      }
      return null;
    }
  }
}
