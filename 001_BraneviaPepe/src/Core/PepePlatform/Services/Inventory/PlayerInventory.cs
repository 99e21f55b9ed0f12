/*
 * Keeps the client-side cache of the player's inventory. The cache is built from server model
 * lists and kept current by the responses to the purchase, upgrade, crate, task and metadata
 * requests this class sends through the platform facade. Initialize requests shared models, and
 * their callback requests player models; coroutines wait for the game item service before turning
 * transport lists into PlayerItem objects. Server changes flow into CacheUpdate, which maintains
 * three item indices and a store product tag map and notifies InventoryListeners. Most request
 * methods pair an error path that raises a critical service error with a success path that updates
 * the cache and dispatches event leaderboard deltas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;
using Branevia.Util;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service;
using Pepe.Client.Services.Service.Alliance;
using Pepe.Client.Services.Service.Auction;
using Pepe.Client.Services.Service.Bank;
using Pepe.Client.Services.Service.Cleanup;
using Pepe.Client.Services.Service.Counter;
using Pepe.Client.Services.Service.Crate;
using Pepe.Client.Services.Service.House;
using Pepe.Client.Services.Service.Inbox;
using Pepe.Client.Services.Service.Item.Authenticated;
using Pepe.Client.Services.Service.LiveOps;
using Pepe.Client.Services.Service.Mission.Action;
using Pepe.Client.Services.Service.PlayerItem;
using Pepe.Client.Services.Service.Recipe.Character;
using Pepe.Client.Services.Service.Recipe.Consumable.Potion;
using Pepe.Client.Services.Service.Recipe.Crate;
using Pepe.Client.Services.Service.Recipe.Placeable.Building;
using Pepe.Client.Services.Service.Recipe.Player;
using Pepe.Client.Services.Transport.Crate;
using Pepe.Client.Services.Transport.Crate.V1;
using Pepe.Client.Services.Transport.Data;
using Pepe.Client.Services.Transport.Data.Game.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Player.Config.Counter;
using Pepe.Client.Services.Transport.Data.Player.Config.Gacha;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Config.Tutorial;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Delivery;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Bank;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Batttle.Competitive;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Batttle.Quickplay;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Coppa;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.Leaderboards;
using Pepe.Client.Services.Transport.Data.Player.Item.Feature.SoloCrate;
using Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Raid;
using Pepe.Client.Services.Transport.Data.Player.Item.Region;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;
using Pepe.Client.Services.Transport.Data.Player.Item.Skill;
using Pepe.Client.Services.Transport.Data.Player.Item.Skin;
using Pepe.Client.Services.Transport.Data.Player.Item.Store;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;
using Pepe.Client.Services.Transport.Data.Player.Titles;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.House;
using Pepe.Client.Services.Transport.Mission;
using Pepe.Client.Services.Transport.Mission.V1.Action;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;
using Pepe.Client.Services.Transport.PlayerModel.V1;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Character;
using Pepe.Client.Services.Transport.Recipe.Consumable.Potion;
using Pepe.Client.Services.Transport.Recipe.Crate;
using Pepe.Client.Services.Transport.Recipe.Player;
using Pepe.Client.Services.Transport.Recipe.Placeable.Building;
using Pepe.Client.Services.Transport.Simple;
using Thrift.Protocol;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inventory
{
    /// <summary>
    /// CacheUpdate keeps the three item indices in step: an item in the type lists or the ItemId
    /// index was first added to the PlayerItemId index there. ConsumeItem is the exception, since
    /// it edits quantities on cached instances directly without any request.
    /// </summary>
    public class PlayerInventory : IPlayerInventory
    {
        public PlayerInventory(ClientServices pParent) : base(pParent)
        {
            _itemsByPlayerItemId = new Dictionary<string, PlayerItem>();
            _itemsByItemId = new Dictionary<string, PlayerItem>();
            _itemsByType = new Dictionary<EPlayerItemType, List<PlayerItem>>(new EPlayerItemTypeEqualityComparer());
            _storeProductTagMap = new Dictionary<string, StoreProduct>();
            _claimedItems = new List<string>();
        }

        /// <summary>
        /// Primary index of every cached item, keyed by its unique player item id. CacheUpdate
        /// adds, copies into and removes entries here first, and the other indices follow it.
        /// </summary>
        private readonly Dictionary<string, PlayerItem> _itemsByPlayerItemId;
        /// <summary>
        /// Secondary index holding one item per ItemId, the first one cached. GetItemByItemId reads
        /// it, and CacheUpdate repoints an entry when its item is removed.
        /// </summary>
        private readonly Dictionary<string, PlayerItem> _itemsByItemId;
        /// <summary>
        /// Items grouped by type. A list is kept even after it is emptied, and GetItemsByType hands
        /// out these lists themselves rather than copies.
        /// </summary>
        private readonly Dictionary<EPlayerItemType, List<PlayerItem>> _itemsByType;
        /// <summary>
        /// Store products by tag, filled from PlayerItemStore products as stores are added, updated
        /// or removed through the CacheUpdate helpers.
        /// </summary>
        private readonly Dictionary<string, StoreProduct> _storeProductTagMap;
        /// <summary>
        /// Ids of unlock and level-up requests in flight. Each id is added before sending and
        /// removed in both callbacks, so a repeated call made while the first is pending returns
        /// without sending anything.
        /// </summary>
        private readonly List<string> _claimedItems;

        /// <summary>
        /// Every item removed by CacheUpdate is appended here and stays until
        /// RefreshRemovePlayerItemList drops it. GetRemovedItemsByType reads it.
        /// </summary>
        private readonly List<PlayerItem> _removedPlayerItemsList = new List<PlayerItem>();
        /// <summary>
        /// Action game items built from drawn character tasks, keyed by action id. Entries are
        /// added once and are cleared only by Initialize.
        /// </summary>
        private readonly Dictionary<string, GIModel> _gameItemOverrides = new Dictionary<string, GIModel>();
        /// <summary>
        /// Holds at most one currency id, set in FinishInitialization. It stays null when no
        /// currency has trophy behaviour.
        /// </summary>
        private List<string> _trophyIdList;

        public override bool HasType(EPlayerItemType type)
        {
            // A type counts as present once its key exists, even when its list is empty. Removals
            // and GetItemsByType calls can leave such empty keys behind.
            return _itemsByType.ContainsKey(type);
        }

        /// <summary>
        /// Start time of the initialization requests. InitResponseOk subtracts it from the time of
        /// the player models response, so the tracked duration covers the shared models round trip
        /// as well as ListPlayerModels.
        /// </summary>
        private DateTime _analyticsListPlayerModelsRequestStart;
        public override void Initialize()
        {
            _analyticsListPlayerModelsRequestStart = DateTime.Now;
            LoadSharedPlayerModels();
            // Drops every action built from earlier character task responses, so
            // GetGameItemOverrides starts empty for this load.
            _gameItemOverrides.Clear();
        }

        /// <summary>
        /// Item id of the synthetic drop that ListPlayerLevelUpListResponseCallback puts first in
        /// every level-up message, with amount 1.
        /// </summary>
        public const string ActionPointsId = "action_points";

        private void LoadSharedPlayerModels()
        {
            // No raw success callback is given. Errors share InitError with the player models
            // request, so a failure here also puts the service in Error.
            var r = new ListSharedModels(new TListSharedModelsResponse(), null, InitError, OnSharedPlayerModelsReceived);
            PepePlatformFacade.Instance().MakeRequest<TListSharedModelsResponse, ErrorResponse>(r);
        }

        private void OnSharedPlayerModelsReceived(ParsedServiceResponse<TListSharedModelsResponse> obj)
        {
            // Shared crates are converted in a coroutine while the player models request is sent
            // right away, so the two run side by side.
            EventProxy.StartCoroutine(ManagedInitShared(obj.ServiceResponse));
            //For an unknow reason, if we don't call LoadPlayerModels here
            //The SharedModels doesn't work
            LoadPlayerModels();
        }

        private IEnumerator ManagedInitShared(TListSharedModelsResponse serviceResponse)
        {
            var itemsList = new List<PlayerItem>();
            var gameitem = _parent.Get<BaseGameItemService>();
            // Waits one frame at a time. The loop ends as soon as the game item service is Ready
            // or already holds crate items, which the crate conversion looks up as templates.
            while (gameitem.Status != EStatus.Ready && !gameitem.HasType(GameItemType.Crate))
            {
                yield return null;
            }
            ThriftSharedItem2PlayerItem(serviceResponse, itemsList);
            // Cached without a message, so no InventoryListeners call is made for these crates.
            CacheUpdate(itemsList, null, false);
        }

        private void LoadPlayerModels()
        {
            // Requesting lasts until the response arrives. InitResponseOk then moves the service
            // to Initializing, and FinishInitialization moves it to Ready.
            Status = EStatus.Requesting;
            var r = new ListPlayerModels(new TListPlayerModelsRequest(), null, InitError, InitResponseOk);
            PepePlatformFacade.Instance().MakeRequest<TListPlayerModelsResponse, ErrorResponse>(r);
        }

        private void InitResponseOk(ParsedServiceResponse<TListPlayerModelsResponse> parsedServiceResponse)
        {
            var analyticsRequestEnd = DateTime.Now - _analyticsListPlayerModelsRequestStart;
            AnalyticsManager.Instance.TrackListPlayerModelsRequest(analyticsRequestEnd, "ListPlayerModels");
            Status = EStatus.Initializing;
            // Conversion runs over several frames because ThriftItem2PlayerItemCR waits for game
            // item types before building some items.
            EventProxy.StartCoroutine(ManagedInit(parsedServiceResponse));
        }

        private void InitError(ErrorResponse msg)
        {
            // A failure of either initialization request ends here. Setting Status to Error and
            // raising the critical inventory error are the only steps; this class makes no retry.
            Status = EStatus.Error;
            NotifyCriticalError(
                ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Inventory, msg));
        }

        private IEnumerator ManagedInit(ParsedServiceResponse<TListPlayerModelsResponse> parsedResponse)
        {
            var itemsList = new List<PlayerItem>();
            var gameitem = _parent.Get<BaseGameItemService>();
            //Waiting for the game items to be downloaded
            while (gameitem.Status != EStatus.Ready && !gameitem.HasType(GameItemType.Crate))
            {
                yield return null;
            }
            // Shared models changed together with the player models are converted first, so they
            // lead itemsList.
            ThriftSharedItem2PlayerItem(parsedResponse.ModifiedSharedModels, itemsList);
            IEnumerator waitPlayerItem = ThriftItem2PlayerItemCR(parsedResponse.ServiceResponse, itemsList);
            // The nested coroutine is driven by hand. Each MoveNext that returns true yields one
            // frame here, so the nested waits for game item types become frame waits of this
            // coroutine.
            while (waitPlayerItem.MoveNext())
            {
                yield return null;
            }
            // Items are cached without a message, then Status is set to Ready, and only after that
            // does one InventoryItemsMessage carry every converted item. Listeners therefore see a
            // Ready service with a full cache.
            CacheUpdate(itemsList, null, false);
            FinishInitialization();

            if (InventoryListeners != null)
            {
                InventoryListeners.Invoke(new InventoryItemsMessage
                {
                    Items = itemsList
                });
            }
        }

        public override void AfterInitialize()
        {
        }

        private void FinishInitialization()
        {
            // The pooled list is returned on dispose. The loop picks the first currency game item
            // with Trophy behaviour and stops, so UpdateTrophies refreshes exactly one model. If
            // none matches, _trophyIdList keeps its earlier value.
            using (var currencies = PooledList<GIBaseItem>.Get())
            {
                _parent.Get<BaseGameItemService>().GetGameItemsByType(currencies, GameItemType.Currency, null);
                foreach (var currency in currencies)
                {
                    var currencyTyped = (GICurrency)currency;
                    if (currencyTyped.Behaviour == CurrencyBehaviour.Trophy)
                    {
                        _trophyIdList = new List<string> { currencyTyped.Id };
                        break;
                    }
                }
            }
            Status = EStatus.Ready;

        }

        public override void CleanUp()
        {
            // The raw success and error callbacks only log or do nothing. Changed and removed
            // models in the parsed response go through CacheUpdateCallback, which raises a
            // message.
            PepePlatformFacade.Instance().MakeRequest<TCleanupResponse, ErrorResponse>(
                    new Clean(
                        CleanSuccess,
                        CleanError,
                        CacheUpdateCallback));
        }

        private void CleanSuccess(TCleanupResponse obj)
        {
        }

        private void CleanError(ErrorResponse response)
        {
            // For code 299 the log shows the custom error type as a number in place of the
            // transport code; any other code is logged as it is.
            Debug.LogErrorFormat("CleanUp error: {0}  Player Id : {1}", response.Code == 299 ? (int)response.customError.Type : response.Code,
                AccountSystem.Instance.Owner);
        }

        //This is used to force the trigger update
        public override List<PlayerItem> GetRemovedItemsByType(EPlayerItemType type)
        {
            // Builds a new list on each call, filtered by exact type and kept in removal order.
            // Entries stay in _removedPlayerItemsList, so the same item comes back on every call
            // until RefreshRemovePlayerItemList drops it.
            List<PlayerItem> playerItems = new List<PlayerItem>();

            if (_removedPlayerItemsList != null)
            {
                for (int i = 0; i < _removedPlayerItemsList.Count; i++)
                {
                    if (_removedPlayerItemsList[i].Type == type)
                    {
                        playerItems.Add(_removedPlayerItemsList[i]);
                    }
                }
            }

            return playerItems;
        }

        public override void RefreshRemovePlayerItemList(PlayerItem removedAlliance)
        {
            // Removes the first entry equal to the argument. When nothing matches, the list is
            // unchanged.
            _removedPlayerItemsList.Remove(removedAlliance);
        }

        public override void UpdateCrates(Action<List<PlayerItem>> callback)
        {
            // The parsed response is turned into crates, cached with a message and passed to
            // callback by OnSharedCratesReceived.
            var msg = new ListSharedCrates(new TListSharedCrateRequest(), null, null, response => OnSharedCratesReceived(response, callback));
            PepePlatformFacade.Instance().MakeRequest<TListSharedCrateResponse, ErrorResponse>(msg);
        }

        public override void UpdateTrophies(Action<List<PlayerItem>> callback)
        {
            // Without a trophy currency found during initialization, callback receives null at
            // once and no request is sent. Callback must not be null on this path.
            if (_trophyIdList == null || _trophyIdList.Count == 0)
            {
                callback.Invoke(null);
                return;
            }
            RefreshItemByUniqueId(_trophyIdList, callback);
        }

        private void OnSharedCratesReceived(ParsedServiceResponse<TListSharedCrateResponse> msg, Action<List<PlayerItem>> callback)
        {
            var rcvdItems = new List<PlayerItem>();
            // Discarded crates are dropped during conversion. The callback gets the freshly
            // converted objects; for crates already cached these are not the cached instances,
            // which only had the fields copied onto them.
            ThriftSharedCrate2PlayerItem(msg.ServiceResponse, rcvdItems);
            CacheUpdate(rcvdItems, null, true);
            if (callback != null)
            {
                callback.Invoke(rcvdItems);
            }
        }

        public override void RefreshCrateSlots()
        {
            // Asks the server to handle crate deliveries. Changes come back through
            // SuccessCallback into the cache with a message, and failures raise a critical crate
            // error.
            PepePlatformFacade.Instance().MakeRequest<THandleDeliveriesResponse, ErrorResponse>(
                    new HandleCrateDelivery(null, null, CrateDeliveryErrorCallback, SuccessCallback));
        }

        private void SuccessCallback(ParsedServiceResponse<THandleDeliveriesResponse> response)
        {
            // The list of updated cached items that CacheUpdate returns is not used here.
            CacheUpdate(response, true);
        }

        private void CrateDeliveryErrorCallback(ErrorResponse errorMsg)
        {
            NotifyCriticalError(
                ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Crate, errorMsg));
        }

        public override void RefreshItemByUniqueId(List<string> items, Action<List<PlayerItem>> callback = null)
        {
            var msg = new ListPlayerModelsByIds(new TListPlayerModelsByIdsRequest { PlayerModelIds = items }, null,
                PlayerInventoryErrorCallback, response =>
                {
                    // First applies the side changes carried in the response's modified and
                    // removed model lists. It then converts and caches the requested models
                    // themselves. Each of the two passes can raise its own inventory message.
                    CacheUpdate(response);
                    var rcvdItems = new List<PlayerItem>();
                    ThriftItem2PlayerItem(response.ServiceResponse, rcvdItems);
                    CacheUpdate(rcvdItems, null, true);

                    if (callback != null)
                    {
                        // Receives the freshly converted objects; for items already cached these
                        // are separate from the cached instances that CacheUpdate copied them
                        // into.
                        callback.Invoke(rcvdItems);
                    }
                });

            PepePlatformFacade.Instance().MakeRequest<TListPlayerModelsResponse, ErrorResponse>(msg);
        }

        public override void RequestAcquireBuilding(string itemId, string recipeId, int coordX, int coordY, int coordZ)
        {
            var xr = new AcquireHouse(new TAcquireBuildingRecipeRequest
            {
                RecipeId = recipeId,
                BuildingId = itemId,
                X = coordX,
                Y = coordY,
                Z = coordZ
            }, null, PlayerInventoryErrorCallback,
                response =>
                {
                    // Passing upgradeBuilding false lets the purchase message fire when the new
                    // building's ItemId appears among the updated items.
                    ProcessRecipeBuildingPurchaseResponseCallback(response, itemId, false);
                });
            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(xr);
        }

        private void ProcessRecipeBuildingPurchaseResponseCallback(ParsedServiceResponse<TProcessRecipeResponse> obj, string buildingId, bool upgradeBuilding)
        {
            // The cache is updated first, so rcvdItems holds cached instances and the purchase
            // message points at them.
            var rcvdItems = CacheUpdate(obj, true);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(obj.EventLeaderboardsDeltas);
            // Takes the first updated item with the building's ItemId. If there is no match, or
            // for upgrades, no purchase message is sent, although the cache and deltas are already
            // applied.
            var newBuilding = rcvdItems.Find(item => item.ItemId == buildingId);
            if (newBuilding != null && !upgradeBuilding && PurchaseListeners != null)
            {
                // Drops that match no updated item become detached PlayerItems carrying only
                // ItemId and a Quantity taken from Amount.
                var _itemsDropped = obj.ServiceResponse.ItemDrops.FindAll(drop => rcvdItems.All(i => i.ItemId != drop.ItemId)).Select(i => new PlayerItem
                {
                    ItemId = i.ItemId,
                    Quantity = i.Amount
                });

                // ItemDrops joins the updated cached items named in the drops with those detached
                // items. For example, drops of gold 50 and gem 2, with updated items for gold and
                // the building, give the cached gold item followed by a new gem item with quantity
                // 2.
                PurchaseListeners.Invoke(new PurchasedItemMessage
                {
                    NewItem = newBuilding,
                    ItemDrops = rcvdItems.FindAll(i => obj.ServiceResponse.ItemDrops.Exists(drop => drop.ItemId == i.ItemId)).Concat(_itemsDropped).ToList()
                });
            }
        }

        public override void RequestUpgradePlayerLevel(string recipeId)
        {
            // A recipe id already in flight makes this call do nothing. Recipe ids and character
            // ids share _claimedItems, so an id equal to a pending character unlock also blocks
            // this call.
            if (_claimedItems.Contains(recipeId))
                return;
            else
                _claimedItems.Add(recipeId);

            var request = new ProcessUpgradePlayerLevelRecipe(new TUpgradePlayerLevelRecipeRequest
            {
                RecipeId = recipeId,
            }, null, (response) =>
             {
                 // Both callbacks release the id before handling the outcome, so a new attempt is
                 // possible after either success or failure.
                 _claimedItems.Remove(recipeId);
                 PlayerInventoryErrorCallback(response);
             }, (response) =>
             {
                 _claimedItems.Remove(recipeId);
                 ListPlayerLevelUpListResponseCallback(response);
             });

            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(request);
        }

        public override void RequestUpgradeCharacterLevel(string characterId, string recipeId)
        {
            // This request has no duplicate guard, unlike the level-up and unlock requests;
            // repeated calls send repeated requests.
            var msg = new ProcessUpgradeCharacterLevelRecipe(new TUpgradeCharacterLevelRecipeRequest
            {
                RecipeId = recipeId,
                CharacterId = characterId,
            }, null, PlayerInventoryErrorCallback, OnUpgradeCharacterLevelSuccess);

            PepePlatformFacade.Instance().MakeRequest(msg);
        }

        private void OnUpgradeCharacterLevelSuccess(ParsedServiceResponse<TUpgradeCharacterLevelRecipeResponse> parsedResponse)
        {
            // Deltas are dispatched before CacheUpdateCallback, so code reading the inventory
            // while handling them still finds the values from before the upgrade. OnRankUp and
            // OnCharacterEvolution follow the same order.
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);
            CacheUpdateCallback(parsedResponse);
        }

        public override void RequestUpgradeCharacterQuality(string characterId, string recipeId)
        {
            var msg = new ProcessUpgradeCharacterQualityRecipe(new TUpgradeCharacterQualityRecipeRequest
            {
                RecipeId = recipeId,
                CharacterId = characterId
            }, null, PlayerInventoryErrorCallback, OnRankUp);

            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(msg);
        }

        private void OnRankUp(ParsedServiceResponse parsedResponse)
        {
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);
            CacheUpdateCallback(parsedResponse);
        }

        public override void RequestCharacterEvolution(string characterId, string recipeId)
        {
            // Three callbacks are used: raw success and raw failure both raise
            // RequestCharacterEvolutionResultMessage, so a listener hears back either way, and the
            // parsed callback updates the cache.
            var msg = new ProcessUpgradeCharacterEvolutionRecipe(new TUpgradeCharacterEvolutionRecipeRequest
            {
                RecipeId = recipeId,
                CharacterId = characterId
            }, RequestCharacterEvolutionSuccess, RequestCharacterEvolutionFail, OnCharacterEvolution);
            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(msg);
        }

        private void OnCharacterEvolution(ParsedServiceResponse parsedResponse)
        {
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);
            CacheUpdateCallback(parsedResponse);
        }

        private void RequestCharacterEvolutionSuccess(TProcessRecipeResponse obj)
        {
            MessageRouter.RaiseMessage(new RequestCharacterEvolutionResultMessage());
        }

        private void RequestCharacterEvolutionFail(ErrorResponse obj)
        {
            MessageRouter.RaiseMessage(new RequestCharacterEvolutionResultMessage());
            // The result message is raised before the error handling, which is reduced to a log
            // while tutorial steps are pending.
            PlayerInventoryErrorCallback(obj);
        }

        public override void RequestConsumePotions(string characterId, string recipeId, List<GIPotion> potions, System.Action<bool> callback)
        {
            // Collapses the potion list into counts per potion id. For example, [A, A, B] gives
            // {A: 2, B: 1}. The counts are short, so more than 32767 copies of one potion wrap to
            // a negative value.
            Dictionary<string, short> potionsWithQty = new Dictionary<string, short>();
            for (int i = 0; i < potions.Count; i++)
            {
                GIPotion potion = potions[i];
                if (!potionsWithQty.ContainsKey(potion.Id))
                {
                    potionsWithQty.Add(potion.Id, 1);
                }
                else
                {
                    potionsWithQty[potion.Id]++;
                }
            }
            var recipeRequest = new TConsumePotionRecipeRequest
            {
                CharacterId = characterId,
                RecipeId = recipeId,
                PotionIdsAndCycles = potionsWithQty,
            };
            // On failure, callback(false) runs before the error is raised. On success, the cache
            // and deltas are applied before callback(true), so the caller sees the updated
            // inventory.
            var msg = new ProcessConsumePotionRecipeWithMultiplier(recipeRequest, null, (errorResponse) =>
            {
                callback.Invoke(false);
                PlayerInventoryErrorCallback(errorResponse);
            }, (parsedServiceResponse) =>
            {
                CacheUpdateCallback(parsedServiceResponse);
                EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedServiceResponse.EventLeaderboardsDeltas);
                callback.Invoke(true);
            });

            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(msg);
        }

        public override void RequestAssignCrate(string playerCrateId, string playerBankId, List<string> defenderList)
        {
            // A null defender list returns without sending a request or changing any state.
            if (defenderList == null)
                return;

            // The crate must already be cached under playerCrateId, because the dictionary indexer
            // throws otherwise. Its state is set to Assigned before the reply, and the error
            // callback restores the earlier state.
            PlayerItemCrate playerCrate = (PlayerItemCrate)_itemsByPlayerItemId[playerCrateId];
            ECrateState previousState = playerCrate.State;
            playerCrate.State = ECrateState.Assigned;

            var request = new AssignSharedCrate(
                new TAssignSharedCrateToPlayerBankRequest
                {
                    SharedCrateId = playerCrateId,
                    PlayerBankId = playerBankId,
                    PlayerCharacterIdSet = defenderList
                },
                null,
                (errorResponse) => { ErrorCrate(errorResponse, playerCrate, previousState); }
                , response => ProcessCrateAssignResponseCallback(response, playerCrateId)
                );

            PepePlatformFacade.Instance().MakeRequest<TBase, ErrorResponse>(request);
        }

        public override void RequestDiscardCrate(string playerCrateId)
        {
            PlayerItem playerItem;
            // An unknown crate id returns silently, with no request and no error.
            if (!_itemsByPlayerItemId.TryGetValue(playerCrateId, out playerItem))
                return;

            PlayerItemCrate crate = (PlayerItemCrate)playerItem;
            ECrateState previousState = crate.State;
            // The state is set locally until the server answers. The error path puts back the
            // earlier state, while success only applies the response to the cache through
            // CacheUpdateCallback.
            crate.State = ECrateState.Unknown;

            Action<ErrorResponse> errorCallback = (error) =>
            {
                crate.State = previousState;
                ErrorCrate(error);
            };

            var msg = new DiscardSharedCrate(
                new TDiscardSharedCrateRequest
                {
                    SharedCrateId = playerCrateId
                },
                null,
                errorCallback,
                CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest<TDiscardSharedCrateResponse, ErrorResponse>(msg);
        }

        public override void RequestOpenCrate(string playerCrateId, string recipeId, Action<List<GIItemDropEntity>> onSuccessCallback, Action onErrorCallback)
        {
            var request = new ProcessOpenCrateRecipe(
                new TOpenCrateRecipeRequest
                {
                    SharedCrateId = playerCrateId,
                    RecipeId = recipeId,
                },
                null,
                (error) =>
                {
                    RequestOpenError(error, onErrorCallback);
                }
                , response => ProcessRecipeOpenCrateResponseCallback(response, onSuccessCallback)
                );
            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(request);
        }

        public override void RequestInstantOpenCrate(string playerCrateId, string recipeId, Action<List<GIItemDropEntity>> onSuccessCallback, Action onErrorCallback)
        {
            // Follows the same flow as RequestOpenCrate with the instant recipe request, sharing
            // its error handler and success handler.
            var request = new ProcessInstantOpenCrateRecipe(
                new TInstantOpenCrateRecipeRequest
                {
                    SharedCrateId = playerCrateId,
                    RecipeId = recipeId,
                },
                null,
                (error) => { RequestOpenError(error, onErrorCallback); }
                , response => ProcessRecipeOpenCrateResponseCallback(response, onSuccessCallback)
                );
            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(request);
        }

        private void RequestOpenError(ErrorResponse error, Action onErrorCallback)
        {
            // The caller's error callback runs first. Passing a null crate means no state is
            // restored, since opening a crate never changes its state locally.
            if (onErrorCallback != null)
            {
                onErrorCallback.Invoke();
            }
            ErrorCrate(error, null, ECrateState.Unknown);
        }

        private void ErrorCrate(ErrorResponse msg, PlayerItemCrate playerCrate, ECrateState restoreState)
        {
            // restoreState is applied only when a crate is given; the critical crate error is
            // raised either way.
            if (playerCrate != null)
            {
                playerCrate.State = restoreState;
            }
            ErrorCrate(msg);
        }

        private void ErrorCrate(ErrorResponse msg)
        {
            NotifyCriticalError(
                ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Crate, msg));
        }

        public override void RequestUnlockCharacter(string characterId, string recipeId)
        {
            // Guarded by character id with the same claim and release rule as
            // RequestUpgradePlayerLevel.
            if (_claimedItems.Contains(characterId))
                return;
            else
                _claimedItems.Add(characterId);

            var msg = new ProcessUnlockCharacterRecipe(new TUnlockCharacterRecipeRequest
            {
                RecipeId = recipeId,
                CharacterId = characterId
            }, null, (response) =>
             {
                 _claimedItems.Remove(characterId);
                 PlayerInventoryErrorCallback(response);
             }, (response) =>
             {
                 _claimedItems.Remove(characterId);
                 ProcessRecipeUnlockCharacterResponseCallback(response, characterId);
             });

            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(msg);
        }

        private void ProcessRecipeUnlockCharacterResponseCallback(ParsedServiceResponse<TProcessRecipeResponse> obj, string newCharacterId)
        {
            // Updates the cache first, then the deltas. If no updated item matches the character's
            // ItemId, the method stops there and sends neither the purchase message nor the task
            // request.
            var rcvdItems = CacheUpdate(obj, true);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(obj.EventLeaderboardsDeltas);
            var newCharacter = rcvdItems.Find(item => item.ItemId == newCharacterId);
            if (newCharacter == null)
            {
                return;
            }
            if (PurchaseListeners != null)
            {
                PurchaseListeners.Invoke(new PurchasedItemMessage
                {
                    NewItem = newCharacter,
                    ItemDrops = new List<PlayerItem>()
                });
            }
            // Draws tasks for the new character using its PlayerItemId, which fills
            // _gameItemOverrides through CharacterTasksResponse.
            RequestCharacterTasks(newCharacter.PlayerItemId);
        }

        public override void RequestUpgradeBuilding(string playerItemId, string recipeId, Action inventoryFacadeResponse)
        {
            var request = new ProcessUpgradeBuildingRecipe(new TUpgradeBuildingRecipeRequest
            {
                RecipeId = recipeId,
                PlayerBuildingId = playerItemId,
            }, null, (error) =>
             {
                 // On failure, the error is raised before the caller's callback runs. On success,
                 // the caller's callback runs before the response reaches the cache.
                 PlayerInventoryErrorCallback(error);
                 inventoryFacadeResponse.Invoke();
             }, (response) =>
             {
                 //The server sends the wrong ItemId
                 //So we need to search in our inventory for the asset by using the playerItemId
                 PlayerItem playerItemCache;
                 _itemsByPlayerItemId.TryGetValue(playerItemId, out playerItemCache);
                 inventoryFacadeResponse.Invoke();
                 // With upgradeBuilding true no purchase message is raised, so the ItemId looked
                 // up from the cache, or an empty string when the building is not cached, only
                 // feeds the Find. The cache update and deltas run either way.
                 ProcessRecipeBuildingPurchaseResponseCallback(response, playerItemCache != null ? playerItemCache.ItemId : string.Empty, true);
             });

            PepePlatformFacade.Instance().MakeRequest<TProcessRecipeResponse, ErrorResponse>(request);

        }

        public override PlayerItem GetItemByItemId(string itemId)
        {
            // Returns the item indexed for this ItemId, which is the first one cached. Null or
            // unknown ids give null.
            PlayerItem item = null;
            if (itemId != null)
                _itemsByItemId.TryGetValue(itemId, out item);
            return item;
        }

        public override PlayerItem GetItemByPlayerItemId(string playerItemId)
        {
            // A null or empty id returns null without a lookup.
            if (string.IsNullOrEmpty(playerItemId))
                return null;

            PlayerItem item;
            _itemsByPlayerItemId.TryGetValue(playerItemId, out item);
            return item;
        }

        public override List<PlayerItem> GetItemsByItemId(IEnumerable<string> items)
        {
            // Scans every cached item rather than the one-per-ItemId index, so all instances of
            // each requested ItemId are returned. Each Contains may walk the whole of items, so
            // the cost grows with request size times cache size.
            return _itemsByPlayerItemId.Values.Where(i => items.Contains(i.ItemId)).ToList();
        }

        public override List<PlayerItem> GetItemsByType(EPlayerItemType type)
        {
            List<PlayerItem> result;
            // A missing type gets an empty list stored and returned. Later CacheUpdate additions
            // then appear in that list, and HasType returns true from this point on. The returned
            // list is the cache's own list, not a copy.
            if (!_itemsByType.TryGetValue(type, out result))
            {
                result = new List<PlayerItem>();
                _itemsByType.Add(type, result);
            }
            return result;
        }

        public override StoreProduct GetCachedStoreProduct(string tag)
        {
            StoreProduct product;
            // tag must not be null, because Dictionary throws on a null key. Unknown tags give
            // null.
            _storeProductTagMap.TryGetValue(tag, out product);
            return product;
        }

        #region HOUSE
        public override void UpdatePlayerHousePosition(string housePlayerItemId, int coordX, int coordY, int coordZ, Action successCallback = null, Action failureCallback = null)
        {
            // Three callbacks are used: raw success calls successCallback, failure raises a
            // critical inventory error and then calls failureCallback, and the parsed response
            // updates the cache.
            var msg = new UpdatePlayerHousePosition(obj => OnUpdatePlayerHousePositionSuccess(successCallback), errorResponse => OnUpdatePlayerHousePositionFailure(errorResponse, failureCallback), CacheUpdateCallback)
            {
                Data = new TUpdatePlayerHousePositionRequest
                {
                    CoordX = coordX,
                    CoordY = coordY,
                    CoordZ = coordZ,
                    HouseId = housePlayerItemId
                }
            };
            PepePlatformFacade.Instance().MakeRequest<TBase, ErrorResponse>(msg);
        }

        private void OnUpdatePlayerHousePositionSuccess(Action callback)
        {
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        private void OnUpdatePlayerHousePositionFailure(ErrorResponse errorResponse, Action callback)
        {
            NotifyCriticalError(
                ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Inventory, errorResponse));
            if (callback != null)
            {
                callback.Invoke();
            }
        }
        #endregion

        public override void UpdateItemMetadata(string playerItemId, string data,
            Action updateItemMetadataCallbackSuccess = null, Action updateItemMetadataCallbackError = null)
        {
            var msg =
                new UpdatePlayerModelClientData(
                    new TUpdatePlayerItemClientDataRequest {PlayerItemId = playerItemId, ClientData = data}, null,
                    (ErrorResponse errorResponse) =>
                    {
                        // A failure only logs and calls the optional error callback; no critical
                        // error is raised for metadata sync.
                        var errorMessage = string.Empty;
                        if (errorResponse != null)
                        {
                            //Setting the Target Error
                            var info = errorResponse.customError != null ? errorResponse.customError.Info : string.Empty;
                            var value = errorResponse.Code.ToString();
                            // For example, code 500 with custom info x gives the text Server Code:
                            // 500 | Server Error: x, with an empty info part when customError is
                            // null.
                            errorMessage = string.Format("Server Code: {0} | Server Error: {1}", value, info);
                        }
                        Debug.LogErrorFormat("Client Data Failed to Sync. {0}", errorMessage);
                        if (updateItemMetadataCallbackError != null)
                        {
                            updateItemMetadataCallbackError.Invoke();
                        }
                    }, (ParsedServiceResponse<TBoolean> parsedServiceResponse) =>
                    {
                        // The cache update and the client data event come first, then the deltas,
                        // then the caller's success callback.
                        UpdatePlayerItemClientDataResponseCallback(parsedServiceResponse);
                        EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedServiceResponse.EventLeaderboardsDeltas);
                        if (updateItemMetadataCallbackSuccess != null)
                        {
                            updateItemMetadataCallbackSuccess.Invoke();
                        }
                    });
            PepePlatformFacade.Instance().MakeRequest<TBoolean, ErrorResponse>(msg);
        }

        public override int ConsumeItem(string itemId, int quantity)
        {
            // Searches all cached items by ItemId rather than using _itemsByItemId, and takes the
            // first match in dictionary order. Only the local quantity changes: no request is sent
            // and no message is raised.
            var itemCache = _itemsByPlayerItemId.Values.FirstOrDefault(e => e.ItemId == itemId);
            if (itemCache != null)
            {
                // The quantity is clamped at zero. For example, Quantity 3 minus 5 gives 0. An
                // unknown ItemId also returns 0, so the return value alone does not tell the two
                // cases apart.
                itemCache.Quantity = Mathf.Max(0, itemCache.Quantity - quantity);
                return itemCache.Quantity;
            }
            return 0;
        }

        private void ListPlayerLevelUpListResponseCallback(ParsedServiceResponse<TProcessRecipeResponse> obj)
        {
            // Returns early, with no level-up message, when the response changed no cached item.
            var rcvdItems = CacheUpdate(obj, true);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(obj.EventLeaderboardsDeltas);
            if (rcvdItems.Count == 0)
            {
                return;
            }

            // The capacity is the server drops plus the synthetic action points entry, which
            // always comes first in the list.
            var itemDrops = new List<GIItemDropEntity>(obj.ServiceResponse.ItemDrops.Count + 1)
            {
                new GIItemDropEntity(ActionPointsId, 1, false)
            };
            for (int i = 0; i < obj.ServiceResponse.ItemDrops.Count; i++)
            {
                itemDrops.Add(new GIItemDropEntity(obj.ServiceResponse.ItemDrops[i]));
            }

            var exp = new PlayerItemExperience();
            // Copies the first Experience item among the updates into a new object, so the message
            // keeps the level as it was in this response.
            exp.Copy(rcvdItems.Find(i => i.Type == EPlayerItemType.Experience));

            // Lists every updated item that is a PlayerItemBuildingBank, including ones that were
            // updated rather than added.
            var newBuildings = new List<PlayerItemBuildingBank>(rcvdItems.Count);
            for (int i = 0; i < rcvdItems.Count; i++)
            {
                PlayerItemBuildingBank building = rcvdItems[i] as PlayerItemBuildingBank;
                if (building != null)
                {
                    newBuildings.Add(building);
                }
            }

            var newRegions = new List<PlayerItem>(rcvdItems.Count);
            for (int i = 0; i < rcvdItems.Count; i++)
            {
                // A region qualifies only when its ItemId is among the drops, so regions that were
                // merely updated are left out.
                if (rcvdItems[i].Type == EPlayerItemType.Region && itemDrops.Find(d => d.ItemId == rcvdItems[i].ItemId) != null)
                {
                    newRegions.Add(rcvdItems[i]);
                }
            }

            var gameItemsSource = _parent.Get<BaseGameItemService>().GetGameItemsSourceByType();
            GIPlayerProgression playerProgression = gameItemsSource.Find(item => item.Type == GameItemType.PlayerProgression) as GIPlayerProgression;
            int prevActionPoints = 0, currentActionPoints = 0;
            if (playerProgression != null)
            {
                // Action points come from the level curve referenced by the progression: index
                // Level minus 1 gives the value before, and index Level gives the value after. For
                // example, at level 5 entries 4 and 5 are read. Without a progression or curve,
                // both values stay 0.
                GILevelCurve apLevelCurve = gameItemsSource.Find(item => item.Type == GameItemType.LevelCurve && item.Id == playerProgression.ActionReference) as GILevelCurve;
                prevActionPoints = apLevelCurve?.LevelCurve[exp.Level - 1] ?? 0;
                currentActionPoints = apLevelCurve?.LevelCurve[exp.Level] ?? 0;
            }

            var levelUpMessage = new LevelUpMessage
            {
                Experience = exp,
                ItemDrops = itemDrops,
                NewBuildings = newBuildings,
                NewRegions = newRegions,
                PreviousActionPoints = prevActionPoints,
                CurrentActionPoints = currentActionPoints
            };

            MessageRouter.RaiseMessage(levelUpMessage);
        }

        private void ProcessRecipeOpenCrateResponseCallback(ParsedServiceResponse<TProcessRecipeResponse> obj, Action<List<GIItemDropEntity>> onSuccessCallback)
        {
            // The cache and deltas are updated whether or not a callback was given; the drops are
            // converted only for a callback.
            CacheUpdate(obj, true);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(obj.EventLeaderboardsDeltas);
            if (onSuccessCallback != null)
            {
                var rewards = new List<GIItemDropEntity>(obj.ServiceResponse.ItemDrops.Count);
                for (int i = 0; i < obj.ServiceResponse.ItemDrops.Count; i++)
                {
                    rewards.Add(new GIItemDropEntity(obj.ServiceResponse.ItemDrops[i]));
                }
                onSuccessCallback.Invoke(rewards);
            }
        }

        private void UpdatePlayerItemClientDataResponseCallback(ParsedServiceResponse<TBoolean> parsedServiceResponse)
        {
            CacheUpdateCallback(parsedServiceResponse);
            // InventoryClientDataReceived fires only when the server's boolean result is true,
            // after the cache has been updated.
            if (parsedServiceResponse.ServiceResponse.Value)
            {
                InventoryClientDataReceived.Invoke(new InventoryClientData());
            }
        }

        private void ProcessCrateAssignResponseCallback(ParsedServiceResponse obj, string playerCrateId)
        {
            var ownedItems = CacheUpdate(obj, true);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(obj.EventLeaderboardsDeltas);
            // Searches the updated items for the assigned crate by PlayerItemId and stops at the
            // first match. No message is raised if the crate is absent or is not a
            // PlayerItemCrate.
            for (int i = 0; i < ownedItems.Count; ++i)
            {
                if (ownedItems[i].PlayerItemId == playerCrateId)
                {
                    PlayerItemCrate crateItem = ownedItems[i] as PlayerItemCrate;
                    if (crateItem != null)
                    {
                        LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.CrateAssigned, null);

                        // The bank is read from the cache by the crate's owner bank id, and that
                        // indexer throws if the bank is not cached.
                        MessageRouter.RaiseMessage(new AssignCrateMessage
                        {
                            Assigned = true,
                            CratePlayerItem = crateItem,
                            BankPlayerItem = _itemsByPlayerItemId[crateItem.OwnerInfo.PlayerBankId] as PlayerItemBuildingBank
                        });
                    }
                    break;
                }
            }
        }

        public override void RequestCharacterTasks(string characterId)
        {
            var request = new TListDrawnActionsRequest
            {
                PlayerCharacterId = characterId
            };
            // The raw success and failure callbacks only log or do nothing. The parsed callback
            // carries characterId into CharacterTasksResponse.
            var r = new ListDrawnActions(request, ListDrawnActionsSuccess, ListDrawnActionsFail, (actions => CharacterTasksResponse(actions, characterId)));
            PepePlatformFacade.Instance().MakeRequest<TListDrawnActionsResponse, ErrorResponse>(r);
        }

        public override void RequestLiveOpsEventsUpdate(Action callback)
        {
            // Errors only reach LiveOpsUpdateErrorCallback, which logs them; callback runs only on
            // the success path.
            var request = new EvaluateLiveOpsEvents(null, LiveOpsUpdateErrorCallback, response =>
            {
                //Update/refresh the liveops playeritems
                CacheUpdate(response);

                //Convert and cache the playeritems belong to modelresponse
                var rcvdItems = new List<PlayerItem>();
                // This second pass copies the same modified player models onto the already cached
                // instances, so it can raise a second inventory message.
                ThriftItem2PlayerItem(response.ModifiedPlayerModels, rcvdItems);
                //Recache everything again
                CacheUpdate(rcvdItems, null, true);

                //Notify the calle by firing the callback
                callback.Invoke();
            });
            PepePlatformFacade.Instance().MakeRequest<TBase, ErrorResponse>(request);
        }

        private void ListDrawnActionsFail(ErrorResponse obj)
        {
            Debug.LogWarningFormat("ListDrawnActionsFail {0}: {1}", obj.Code, obj.customError);
        }

        private void ListDrawnActionsSuccess(TListDrawnActionsResponse obj)
        {
        }

        public override InventoryItemsMessage GetAllItems()
        {
            // Builds a new list on each call, but the items in it are the cached instances
            // themselves.
            return new InventoryItemsMessage()
            {
                Items = _itemsByPlayerItemId.Values.ToList()
            };
        }

        private void CharacterTasksResponse(ParsedServiceResponse<TListDrawnActionsResponse> obj, string characterId)
        {
            // Each drawn action becomes a GIAction keyed by its id, and an id already present
            // keeps its first GIAction. The overrides are dispatched before the response's model
            // changes are cached.
            var rewards = _parent.Get<BaseGameItemService>().GetRewardDictionary();
            for (int i = 0; i < obj.ServiceResponse.ActionList.Count; i++)
            {
                TAction tAction = obj.ServiceResponse.ActionList[i];
                if (!_gameItemOverrides.ContainsKey(tAction.Id))
                {
                    _gameItemOverrides.Add(tAction.Id, new GIAction(rewards, tAction));
                }
            }

            DispatchGameItemOverridesUpdatedForCharacter(characterId);
            CacheUpdate(obj);
        }


        public override void CacheUpdateCallback(ParsedServiceResponse obj)
        {
            // Updates the cache and raises a message. Many requests use it directly as their
            // parsed success callback.
            CacheUpdate(obj, true);
        }

        public override List<PlayerItem> CacheUpdate(ParsedServiceResponse obj, bool sendMessage = true)
        {
            // Shared models are converted before player models. The removed ids are copied into a
            // list, or left null when the response carries none.
            var rcvdItems = new List<PlayerItem>();
            ThriftSharedItem2PlayerItem(obj.ModifiedSharedModels, rcvdItems);
            ThriftItem2PlayerItem(obj.ModifiedPlayerModels, rcvdItems);
            return CacheUpdate(rcvdItems, obj.RemovedItemsIds?.ToList(), sendMessage);
        }

        public override List<PlayerItem> CacheUpdate(List<PlayerItem> rcvdItems, List<string> removedItemIds, bool sendMessage = true)
        {
            // Removals are applied before additions. An id that is both removed and received in
            // one call is therefore cached again as a new instance.
            var playerItems = new List<PlayerItem>();

            if (removedItemIds != null)
            {
                for (int i = 0; i < removedItemIds.Count; ++i)
                {
                    PlayerItem item;
                    // Unknown or repeated removed ids are skipped here, yet the full
                    // removedItemIds list still goes into the message.
                    if (_itemsByPlayerItemId.TryGetValue(removedItemIds[i], out item))
                    {
                        _itemsByPlayerItemId.Remove(item.PlayerItemId);
                        PlayerItem indexedItem;
                        // The ItemId index is repointed only when it held this exact instance. The
                        // replacement is another cached item with the same ItemId, found by
                        // scanning. For example, gold items p1 and p2 indexed as p1: removing p1
                        // indexes p2, and removing p2 then leaves no entry.
                        if (item.ItemId != null && _itemsByItemId.TryGetValue(item.ItemId, out indexedItem) && indexedItem == item)
                        {
                            _itemsByItemId.Remove(item.ItemId);
                            var nextItem = _itemsByPlayerItemId.Values.FirstOrDefault(p => p.ItemId == item.ItemId);
                            if (nextItem != null)
                            {
                                _itemsByItemId.Add(item.ItemId, nextItem);
                            }
                        }
                        // The type list is kept in _itemsByType even when this leaves it empty.
                        _itemsByType[item.Type].Remove(item);
                        CacheUpdateHandleRemoveException(item);
                        _removedPlayerItemsList.Add(item);
                    }
                }
            }

            // If rcvdItems holds the same PlayerItemId twice, the first is added and the second is
            // copied onto it, so the returned list contains that cached instance twice.
            for (var i = 0; i < rcvdItems.Count; ++i)
            {
                var item = rcvdItems[i];
                PlayerItem cachedItem;
                // Known ids are updated in place with Copy, so references already handed out see
                // the new values. The type list and the ItemId index are not touched on update.
                if (_itemsByPlayerItemId.TryGetValue(item.PlayerItemId, out cachedItem))
                {
                    // Store tags are swapped before Copy, so the old product tags are removed
                    // while the cached item still holds them.
                    CacheUpdateHandleUpdateException(cachedItem, item);
                    cachedItem.Copy(item);
                    playerItems.Add(cachedItem);
                }
                else
                {
                    // Store tags are registered before the item enters the indices.
                    CacheUpdateHandleAddException(item);
                    _itemsByPlayerItemId.Add(item.PlayerItemId, item);
                    if (_itemsByType.ContainsKey(item.Type))
                    {
                        _itemsByType[item.Type].Add(item);
                    }
                    else
                    {
                        _itemsByType.Add(item.Type, new List<PlayerItem> { item });
                    }
                    // _itemsByItemId keeps only the first cached item for each ItemId; later items
                    // sharing that ItemId are reachable only by PlayerItemId or type until the
                    // indexed one is removed. Items with a null ItemId are never indexed here.
                    if (item.ItemId != null && !_itemsByItemId.ContainsKey(item.ItemId))
                    {
                        _itemsByItemId.Add(item.ItemId, item);
                    }

                    playerItems.Add(item);
                }
            }

            if (sendMessage && InventoryListeners != null)
            {
                // A message goes out only when sendMessage is set, a listener exists, and at least
                // one item was updated, added or listed for removal.
                if (playerItems.Count > 0 || (removedItemIds != null && removedItemIds.Count > 0))
                {
                    InventoryListeners.Invoke(new InventoryItemsMessage
                    {
                        Items = playerItems,
                        RemovedItemIds = removedItemIds
                    });
                }
            }
            // The returned items are the cached instances, in the order they were received.
            return playerItems;
        }

        private void CacheUpdateHandleRemoveException(PlayerItem item)
        {
            var storeItem = item as PlayerItemStore;
            if (storeItem != null)
            {
                // Drops every tag of this store's products from the map.
                for (int i = 0; i < storeItem.OriginalProducts.Count; ++i)
                {
                    _storeProductTagMap.Remove(storeItem.OriginalProducts[i].Tag);
                }
            }
        }

        private void CacheUpdateHandleAddException(PlayerItem item)
        {
            var storeItem = item as PlayerItemStore;
            if (storeItem != null)
            {
                string newTag = null;
                for (int i = 0; i < storeItem.OriginalProducts.Count; ++i)
                {
                    newTag = storeItem.OriginalProducts[i].Tag;
                    // The first store to register a tag keeps it. Later duplicates are logged and
                    // skipped.
                    if (_storeProductTagMap.ContainsKey(newTag))
                    {
                        Debug.LogError("Duplicated product tag: " + newTag);
                        continue;
                    }
                    _storeProductTagMap.Add(newTag, storeItem.OriginalProducts[i]);
                }
            }
        }

        private void CacheUpdateHandleUpdateException(PlayerItem currItem, PlayerItem newItem)
        {
            var currStoreItem = currItem as PlayerItemStore;
            var newStoreItem = newItem as PlayerItemStore;

            // Tags are swapped only when both the cached item and the incoming item are stores;
            // otherwise they are left as they are.
            if (currStoreItem != null && newStoreItem != null)
            {
                CacheUpdateHandleRemoveException(currItem);
                CacheUpdateHandleAddException(newStoreItem);
            }
        }

        private void PlayerInventoryErrorCallback(ErrorResponse msg)
        {
            var tutorialService = _parent.Get<ITutorialService>();
            // While tutorial steps are pending, errors are only logged, so no critical error is
            // raised.
            if (tutorialService != null && tutorialService.HasPendingSteps())
            {
                Debug.LogError("Received an error response from request." +
                               "Ignoring due to having pending tutorial steps." +
                               "Error: " + msg);
                return;
            }
            NotifyCriticalError(
                ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Inventory, msg));
        }

        private void LiveOpsUpdateErrorCallback(ErrorResponse msg)
        {
            Debug.LogError("Received an error response from the Evaluate request: " + msg);
        }

        private void Action(TListPlayerActionResponse list, List<PlayerItem> itemsList)
        {
            // Like the other converters below, this appends to itemsList and treats a null
            // response as empty.
            if (list != null)
            {
                for (int i = 0; i < list.PlayerActionList.Count; i++)
                {
                    itemsList.Add(new PlayerItemAction(list.PlayerActionList[i]));
                }
            }
        }

        private void Buildings(TListPlayerBankResponse list, List<PlayerItem> itemsList)
        {
            // Templates are fetched only when there is at least one bank. Each bank gets the
            // template with its ItemId, or null when none matches.
            if (list != null && list.PlayerBankList.Count > 0)
            {
                var gameItemsSource = _parent.Get<BaseGameItemService>().GetGameItemsSourceByType(GameItemType.BuildingBank);

                for (int i = 0; i < list.PlayerBankList.Count; ++i)
                {
                    TPlayerBank item = list.PlayerBankList[i];
                    itemsList.Add(new PlayerItemBuildingBank(item, gameItemsSource.Find(p => p.Id == item.ItemId) as GIBankBuilding));
                }
            }
        }

        private void Buildings(TListPlayerHouseResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerHouseList.Count; i++)
                {
                    TPlayerHouse item = list.PlayerHouseList[i];
                    // Coord is built from CoordX and CoordZ only; CoordY is not stored on the
                    // house item.
                    itemsList.Add(new PlayerItemBuildingHouse
                    {
                        PlayerItemId = item.Id,
                        ItemId = item.ItemId,
                        Quantity = item.Quantity,
                        ClientData = item.ClientData,
                        Level = item.Level,
                        Coord = new Coord(item.CoordX, item.CoordZ)
                    });
                }
            }
        }

        private void Characters(TListPlayerCharacterResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerCharacterList.Count; i++)
                {
                    itemsList.Add(new PlayerItemCharacter(list.PlayerCharacterList[i]));
                }
            }
        }

        private void CharacterPieces(global::Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.QualifiedResource.CharacterPiece.TListPlayerCharacterPieceResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerCharacterPieceList.Count; i++)
                {
                    var piece = list.PlayerCharacterPieceList[i];
                    // Plain resources become base PlayerItems with the type set here. Currencies,
                    // materials, potions, regions, skills, skins and tokens below are handled the
                    // same way.
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = piece.Id,
                        ItemId = piece.ItemId,
                        Type = EPlayerItemType.CharacterPiece,
                        Quantity = piece.Quantity,
                        ClientData = piece.ClientData
                    });
                }
            }
        }

        private void Currencies(TListPlayerCurrencyResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerCurrencyList.Count; i++)
                {
                    var currency = list.PlayerCurrencyList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = currency.Id,
                        ItemId = currency.ItemId,
                        Type = EPlayerItemType.Currency,
                        Quantity = currency.Quantity,
                        ClientData = currency.ClientData
                    });
                }
            }
        }

        private void Experience(TListPlayerAccountProgressionResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerAccountProgressionList.Count; i++)
                {
                    itemsList.Add(new PlayerItemExperience(list.PlayerAccountProgressionList[i]));
                }
            }
        }

        private void Materials(global::Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.QualifiedResource.Material.TListPlayerMaterialResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerMaterialList.Count; i++)
                {
                    var material = list.PlayerMaterialList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = material.Id,
                        ItemId = material.ItemId,
                        Type = EPlayerItemType.Material,
                        Quantity = material.Quantity,
                        ClientData = material.ClientData
                    });
                }
            }
        }

        private void PaymentCounter(TListPlayerCounterPlayerPaymentResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerCounterPlayerPaymentList.Count; i++)
                {
                    itemsList.Add(new PlayerItemPaymentCounter(list.PlayerCounterPlayerPaymentList[i]));
                }
            }
        }
        private void Potions(global::Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Potion.TListPlayerPotionResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerPotionList.Count; i++)
                {
                    var potion = list.PlayerPotionList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = potion.Id,
                        ItemId = potion.ItemId,
                        Type = EPlayerItemType.Potion,
                        Quantity = potion.Quantity,
                        ClientData = potion.ClientData
                    });
                }
            }
        }

        private void Regions(TListPlayerRegionResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerRegionList.Count; i++)
                {
                    var region = list.PlayerRegionList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = region.Id,
                        ItemId = region.ItemId,
                        Type = EPlayerItemType.Region,
                        Quantity = region.Quantity,
                        ClientData = region.ClientData
                    });

                }
            }
        }

        private void Skills(TListPlayerSkillResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerSkillList.Count; i++)
                {
                    var skill = list.PlayerSkillList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = skill.Id,
                        ItemId = skill.ItemId,
                        Type = EPlayerItemType.Skill,
                        Quantity = skill.Quantity,
                        ClientData = skill.ClientData
                    });
                }

            }
        }

        private void Skins(TListPlayerSkinResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerSkinList.Count; i++)
                {
                    var skin = list.PlayerSkinList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = skin.Id,
                        ItemId = skin.ItemId,
                        Type = EPlayerItemType.Skin,
                        Quantity = skin.Quantity,
                        ClientData = skin.ClientData
                    });
                }
            }
        }

        private void Tokens(global::Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Token.TListPlayerTokenResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerTokenList.Count; i++)
                {
                    var token = list.PlayerTokenList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = token.Id,
                        ItemId = token.ItemId,
                        Type = EPlayerItemType.Token,
                        Quantity = token.Quantity,
                        ClientData = token.ClientData
                    });
                }
            }
        }

        private void Periodics(TListScheduledPeriodicRewardResponse list, List<PlayerItem> itemsList)
        {
            if (list != null && list.ScheduledPeriodicRewardList.Count > 0)
            {
                for (int i = 0; i < list.ScheduledPeriodicRewardList.Count; i++)
                {
                    var entry = list.ScheduledPeriodicRewardList[i];
                    itemsList.Add(new PlayerScheduledPeriodicReward(entry));
                }
            }
        }

        private void TutorialSteps(TListPlayerTutorialStepResponse list, List<PlayerItem> itemsList)
        {
            if (list != null && list.PlayerTutorialStepList.Count > 0)
            {
                for (int i = 0; i < list.PlayerTutorialStepList.Count; i++)
                {
                    TPlayerTutorialStep step = list.PlayerTutorialStepList[i];
                    itemsList.Add(new PlayerItemTutorialStep(step));
                }
            }
        }

        private void Raids(TListPlayerRaidResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerRaidList.Count; i++)
                {
                    itemsList.Add(new PlayerItemRaid(list.PlayerRaidList[i]));
                }
            }
        }

        private void CrateDeliverySlots(TListPlayerDeliverySlotResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerDeliverySlotList.Count; i++)
                {
                    itemsList.Add(new PlayerItemDeliverySlot(list.PlayerDeliverySlotList[i]));
                }
            }
        }

        private void CrateDeliveryAreas(TListPlayerDeliveryAreaResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerDeliveryAreaList.Count; i++)
                {
                    itemsList.Add(new PlayerItemDeliveryArea(list.PlayerDeliveryAreaList[i]));
                }
            }
        }

        private void GachaPrioritizations(TListPlayerGachaPrioritizationResponse list, List<PlayerItem> itemsList)
        {
            if (list != null && list.PlayerGachaPrioritizationList.Count > 0)
            {
                var gameItemsSource = _parent.Get<BaseGameItemService>().GetGameItemsSourceByType(GameItemType.Gacha);

                for (int i = 0; i < list.PlayerGachaPrioritizationList.Count; i++)
                {
                    // Each prioritization receives the whole list of Gacha templates to resolve
                    // against.
                    itemsList.Add(new PlayerItemGachaPrioritization(list.PlayerGachaPrioritizationList[i], gameItemsSource));
                }
            }
        }

        private void Stores(TListPlayerStoreResponse list, List<PlayerItem> itemsList)
        {
            if (list != null && list.PlayerStoreList.Count > 0)
            {
                for (int i = 0; i < list.PlayerStoreList.Count; i++)
                {
                    itemsList.Add(new PlayerItemStore(list.PlayerStoreList[i]));
                }
            }
        }

        private void LiveOpsEvents(TListPlayerLiveOpsEventResponse list, List<PlayerItem> itemsList)
        {
            if (list != null && list.PlayerLiveOpsEventList.Count > 0)
            {
                for (int i = 0; i < list.PlayerLiveOpsEventList.Count; i++)
                {
                    var playerLiveOpsEvent = list.PlayerLiveOpsEventList[i];
                    // The item class is chosen from the template looked up by event id. Store
                    // offer, gacha and crate injection templates are tested in that order, any
                    // other known template gets the generic class, and events with no template are
                    // dropped.
                    GIBaseItem template = _parent.Get<BaseGameItemService>().GetGameItemById<GIBaseItem>(playerLiveOpsEvent.LiveopsEventId, GameItemType.Unknown);
                    if (template is GIStoreOfferEvent)
                    {
                        itemsList.Add(new PlayerItemStoreOfferEvent(playerLiveOpsEvent));
                    }
                    else if (template is GIGachaEvent)
                    {
                        itemsList.Add(new PlayerItemGachaEvent(playerLiveOpsEvent));
                    }
                    else if (template is GICrateInjectionEvent)
                    {
                        itemsList.Add(new PlayerItemCrateInjectionEvent(playerLiveOpsEvent));
                    }
                    else if (template != null)
                    {
                        itemsList.Add(new PlayerItemLiveOpsEvent(playerLiveOpsEvent));
                    }
                }
            }
        }

        private void CrateInjectionEvents(TListPlayerCrateInjectionLiveOpsEventResponse list, List<PlayerItem> itemsList)
        {
            if (list != null && list.PlayerCrateInjectionLiveOpsEventList.Count > 0)
            {
                for (int i = 0; i < list.PlayerCrateInjectionLiveOpsEventList.Count; i++)
                {
                    var playerCrateInjectionEvent = list.PlayerCrateInjectionLiveOpsEventList[i];
                    itemsList.Add(new PlayerItemCrateInjectionEvent(playerCrateInjectionEvent));
                }
            }
        }

        private void SoloStarCrateUnlocker(TListPlayerSoloCrateFeatureResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerSoloCrateFeatureList.Count; i++)
                {
                    var soloCrateUnlocker = list.PlayerSoloCrateFeatureList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = soloCrateUnlocker.Id,
                        Type = EPlayerItemType.SoloStarCrateUnlocker,
                        ClientData = soloCrateUnlocker.ClientData,
                        ItemId = soloCrateUnlocker.ItemId,
                        Quantity = soloCrateUnlocker.Quantity
                    });
                }
            }
        }

        private void AllianceUnlocker(TListPlayerAllianceFeatureResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerAllianceFeatureList.Count; i++)
                {
                    var allianceUnlocker = list.PlayerAllianceFeatureList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = allianceUnlocker.Id,
                        Type = EPlayerItemType.AllianceUnlocker,
                        ClientData = allianceUnlocker.ClientData,
                        ItemId = allianceUnlocker.ItemId,
                        Quantity = allianceUnlocker.Quantity
                    });
                }
            }
        }

        private void Alliance(TListPlayerAllianceResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerAllianceList.Count; i++)
                {
                    itemsList.Add(new PlayerItemAlliance(list.PlayerAllianceList[i]));
                }
            }
        }

        private void AllianceCrateEvents(TListPlayerAllianceCrateLiveOpsEventResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerAllianceCrateLiveOpsEventList.Count; i++)
                {
                    itemsList.Add(new PlayerItemAllianceEvent(list.PlayerAllianceCrateLiveOpsEventList[i]));
                }
            }
        }

        private void BankUnlocker(TListPlayerBankFeatureResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerBankFeatureList.Count; i++)
                {
                    var bankUnlocker = list.PlayerBankFeatureList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = bankUnlocker.Id,
                        Type = EPlayerItemType.BankUnlocker,
                        ClientData = bankUnlocker.ClientData,
                        ItemId = bankUnlocker.ItemId,
                        Quantity = bankUnlocker.Quantity
                    });
                }
            }
        }

        private void CompetitivePlayUnlocker(TListPlayerCompetitivePlayFeatureResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerCompetitivePlayFeatureList.Count; i++)
                {
                    var quickUnlocker = list.PlayerCompetitivePlayFeatureList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = quickUnlocker.Id,
                        Type = EPlayerItemType.CompetitivePlayUnlocker,
                        ClientData = quickUnlocker.ClientData,
                        ItemId = quickUnlocker.ItemId,
                        Quantity = quickUnlocker.Quantity
                    });
                }
            }
        }

        private void QuickPlayerUnlocker(TListPlayerQuickPlayFeatureResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerQuickPlayFeatureList.Count; i++)
                {
                    var quickUnlocker = list.PlayerQuickPlayFeatureList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = quickUnlocker.Id,
                        Type = EPlayerItemType.QuickPlayUnlocker,
                        ClientData = quickUnlocker.ClientData,
                        ItemId = quickUnlocker.ItemId,
                        Quantity = quickUnlocker.Quantity
                    });
                }
            }
        }

        private void LeaderboardUnlocker(TListPlayerLeaderboardFeatureResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerLeaderboardFeatureList.Count; i++)
                {
                    var leaderboardUnlocker = list.PlayerLeaderboardFeatureList[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = leaderboardUnlocker.Id,
                        Type = EPlayerItemType.LeaderboardUnlocker,
                        ClientData = leaderboardUnlocker.ClientData,
                        ItemId = leaderboardUnlocker.ItemId,
                        Quantity = leaderboardUnlocker.Quantity
                    });
                }
            }
        }

        private void Goals(TListPlayerGoalResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerGoalList.Count; i++)
                {
                    itemsList.Add(new PlayerGoal(list.PlayerGoalList[i]));
                }
            }
        }

        private void TutorialConfig(TListPlayerTutorialConfigResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerTutorialConfigList.Count; i++)
                {
                    itemsList.Add(new PlayerItemTutorialConfig(list.PlayerTutorialConfigList[i]));
                }
            }
        }

        private void CoppaUnlocker(TListPlayerCoppaFeatureResponse list, List<PlayerItem> itemsList)
        {
            if (list != null)
            {
                for (int i = 0; i < list.PlayerCoppaFeatureList.Count; i++)
                {
                    TPlayerCoppaFeature item = list.PlayerCoppaFeatureList[i];
                    // Coppa unlockers carry only PlayerItemId and Type. With a null ItemId, they
                    // never enter _itemsByItemId.
                    itemsList.Add( new PlayerItem
                    {
                        PlayerItemId = item.Id,
                        Type = EPlayerItemType.CoppaUnlocker,
                    });
                }
            }
        }

        private void PlayerTitles(TListPlayerTitlesResponse list, List<PlayerItem> itemsList)
        {
            // Only the first titles entry is read. Each available title becomes an item whose
            // PlayerItemId and ItemId are both the title string, so a title is found by its own
            // name.
            if (list != null && !list.PlayerTitlesList.IsNullOrEmpty() && !list.PlayerTitlesList[0].AvailableTitles.IsNullOrEmpty())
            {
                List<string> availableTitles = list.PlayerTitlesList[0].AvailableTitles;
                for (int i = 0; i < availableTitles.Count; i++)
                {
                    var title = availableTitles[i];
                    itemsList.Add(new PlayerItem
                    {
                        PlayerItemId = title,
                        ItemId = title,
                        Type = EPlayerItemType.PlayerTitle,
                    });
                }
            }
        }

        //Service wide set inventory messages method
        private void ThriftItem2PlayerItem(TListPlayerModelsResponse msg, List<PlayerItem> itemsList)
        {
            // Converts every list in one synchronous pass and reads templates without waiting. It
            // serves the update paths; initial loading uses the coroutine version below.
            Action(msg.PlayerActionListResponse, itemsList);
            Buildings(msg.PlayerBankListResponse, itemsList);
            Buildings(msg.PlayerHouseListResponse, itemsList);
            Characters(msg.PlayerCharacterListResponse, itemsList);
            CharacterPieces(msg.PlayerCharacterPieceListResponse, itemsList);
            Currencies(msg.PlayerCurrencyListResponse, itemsList);
            Experience(msg.PlayerAccountProgressionListResponse, itemsList);
            Materials(msg.PlayerMaterialListResponse, itemsList);
            PaymentCounter(msg.PlayerCounterPlayerPaymentListResponse, itemsList);
            Potions(msg.PlayerPotionListResponse, itemsList);
            Regions(msg.PlayerRegionListResponse, itemsList);
            Skills(msg.PlayerSkillListResponse, itemsList);
            Skins(msg.PlayerSkinListResponse, itemsList);
            Tokens(msg.PlayerTokenListResponse, itemsList);
            Periodics(msg.ScheduledPeriodicRewardListResponse, itemsList);
            TutorialSteps(msg.PlayerTutorialStepListResponse, itemsList);
            Raids(msg.PlayerRaidListResponse, itemsList);
            CrateDeliverySlots(msg.PlayerDeliverySlotListResponse, itemsList);
            CrateDeliveryAreas(msg.PlayerDeliveryAreaListResponse, itemsList);
            GachaPrioritizations(msg.PlayerGachaPrioritizationListResponse, itemsList);
            Stores(msg.PlayerStoreListResponse, itemsList);
            LiveOpsEvents(msg.PlayerLiveOpsEventListResponse, itemsList);
            CrateInjectionEvents(msg.PlayerCrateInjectionLiveOpsEventListResponse, itemsList);
            SoloStarCrateUnlocker(msg.PlayerSoloCrateFeatureListResponse, itemsList);
            AllianceUnlocker(msg.PlayerAllianceFeatureListResponse, itemsList);
            Alliance(msg.PlayerAllianceListResponse, itemsList);
            AllianceCrateEvents(msg.PlayerAllianceCrateLiveOpsEventListResponse, itemsList);
            BankUnlocker(msg.PlayerBankFeatureListResponse, itemsList);
            CompetitivePlayUnlocker(msg.PlayerCompetitivePlayFeatureListResponse, itemsList);
            QuickPlayerUnlocker(msg.PlayerQuickPlayFeatureListResponse, itemsList);
            LeaderboardUnlocker(msg.PlayerLeaderboardFeatureListResponse, itemsList);
            TutorialConfig(msg.PlayerTutorialConfigListResponse, itemsList);
            Goals(msg.PlayerGoalListResponse, itemsList);
            CoppaUnlocker(msg.PlayerCoppaFeatureListResponse, itemsList);
            PlayerTitles(msg.PlayerTitlesListResponse, itemsList);
        }

        //Service wide set inventory messages method worked with a single coroutine
        private IEnumerator ThriftItem2PlayerItemCR(TListPlayerModelsResponse msg, List<PlayerItem> itemsList)
        {
            // Lists that need no game item templates are converted first; the lists further down
            // wait for their template types.
            Action(msg.PlayerActionListResponse, itemsList);
            Characters(msg.PlayerCharacterListResponse, itemsList);
            CharacterPieces(msg.PlayerCharacterPieceListResponse, itemsList);
            Currencies(msg.PlayerCurrencyListResponse, itemsList);
            Experience(msg.PlayerAccountProgressionListResponse, itemsList);
            Materials(msg.PlayerMaterialListResponse, itemsList);
            PaymentCounter(msg.PlayerCounterPlayerPaymentListResponse, itemsList);
            Potions(msg.PlayerPotionListResponse, itemsList);
            Regions(msg.PlayerRegionListResponse, itemsList);
            Skills(msg.PlayerSkillListResponse, itemsList);
            Skins(msg.PlayerSkinListResponse, itemsList);
            Tokens(msg.PlayerTokenListResponse, itemsList);
            Raids(msg.PlayerRaidListResponse, itemsList);
            CrateDeliverySlots(msg.PlayerDeliverySlotListResponse, itemsList);
            CrateDeliveryAreas(msg.PlayerDeliveryAreaListResponse, itemsList);
            SoloStarCrateUnlocker(msg.PlayerSoloCrateFeatureListResponse, itemsList);
            AllianceUnlocker(msg.PlayerAllianceFeatureListResponse, itemsList);
            Alliance(msg.PlayerAllianceListResponse, itemsList);
            AllianceCrateEvents(msg.PlayerAllianceCrateLiveOpsEventListResponse, itemsList);
            BankUnlocker(msg.PlayerBankFeatureListResponse, itemsList);
            CompetitivePlayUnlocker(msg.PlayerCompetitivePlayFeatureListResponse, itemsList);
            QuickPlayerUnlocker(msg.PlayerQuickPlayFeatureListResponse, itemsList);
            LeaderboardUnlocker(msg.PlayerLeaderboardFeatureListResponse, itemsList);
            TutorialConfig(msg.PlayerTutorialConfigListResponse, itemsList);
            Goals(msg.PlayerGoalListResponse, itemsList);

            var gameitemResult = _parent.Get<BaseGameItemService>();
            // Each wait loop ends when the game item service is Ready or already has the type in
            // question. Once the service is Ready, every later loop passes at once.
            while (gameitemResult.Status != EStatus.Ready && !gameitemResult.HasType(GameItemType.BuildingBank))
            {
                yield return null;
            }
            // Because of these waits, the item order in itemsList differs from
            // ThriftItem2PlayerItem.
            Buildings(msg.PlayerBankListResponse, itemsList);
            Buildings(msg.PlayerHouseListResponse, itemsList);

            while (gameitemResult.Status != EStatus.Ready && !gameitemResult.HasType(GameItemType.PeriodicReward))
            {
                yield return null;
            }
            Periodics(msg.ScheduledPeriodicRewardListResponse, itemsList);

            while (gameitemResult.Status != EStatus.Ready && !gameitemResult.HasType(GameItemType.TutorialStep))
            {
                yield return null;
            }
            TutorialSteps(msg.PlayerTutorialStepListResponse, itemsList);

            while (gameitemResult.Status != EStatus.Ready && !gameitemResult.HasType(GameItemType.Gacha))
            {
                yield return null;
            }
            GachaPrioritizations(msg.PlayerGachaPrioritizationListResponse, itemsList);

            // Stores wait until both transaction products and conversion products are present.
            while (gameitemResult.Status != EStatus.Ready && !(gameitemResult.HasType(GameItemType.TransactionProduct) && gameitemResult.HasType(GameItemType.ConversionProduct)))
            {
                yield return null;
            }
            Stores(msg.PlayerStoreListResponse, itemsList);

            while (gameitemResult.Status != EStatus.Ready && !gameitemResult.HasType(GameItemType.LiveOpsEvent))
            {
                yield return null;
            }
            LiveOpsEvents(msg.PlayerLiveOpsEventListResponse, itemsList);
            CrateInjectionEvents(msg.PlayerCrateInjectionLiveOpsEventListResponse, itemsList);
            CoppaUnlocker(msg.PlayerCoppaFeatureListResponse, itemsList);
            PlayerTitles(msg.PlayerTitlesListResponse, itemsList);
        }

        //Service wide set inventory messages method for shared models
        private void ThriftSharedItem2PlayerItem(TListSharedModelsResponse msg, List<PlayerItem> itemsList)
        {
            // Only the shared crate list is read from shared models, and a null response adds
            // nothing.
            if (msg != null)
            {
                ThriftSharedCrate2PlayerItem(msg.SharedCrateListResponse, itemsList);
            }
        }

        //Service wide set inventory messages method for shared crate models
        private void ThriftSharedCrate2PlayerItem(TListSharedCrateResponse msg, List<PlayerItem> itemsList)
        {
            if (msg != null && msg.SharedCrateList != null && msg.SharedCrateList.Count > 0)
            {
                var gameItemsSource = _parent.Get<BaseGameItemService>().GetGameItemsSourceByType(GameItemType.Crate);
                for (var i = 0; i < msg.SharedCrateList.Count; ++i)
                {
                    var tcrate = msg.SharedCrateList[i];
                    //Discarded Crate should not show up
                    if (tcrate.CrateState != TECrateState.DISCARDED)
                    {
                        // Each crate is paired with the crate template that has its ItemId, or
                        // with null when none matches.
                        itemsList.Add(new PlayerItemCrate(tcrate, gameItemsSource.Find(p => p.Id == tcrate.ItemId) as GICrate));
                    }
                }
            }
        }

        public override Dictionary<string, GIModel> GetGameItemOverrides()
        {
            // Returns the live dictionary, so later task responses change what callers already
            // hold.
            return _gameItemOverrides;
        }
    }
}
