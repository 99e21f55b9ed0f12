/*
 * Keeps the client's cached copy of the player's owned items in step with the game server, and
 * turns player actions into server requests. Initialize loads periodic-reward and tutorial-step
 * definitions and then asks for the full player model list. That first response replaces the cache
 * wholesale; later responses are merged into it by CacheUpdate, which updates existing item
 * objects in place and appends new ones. Every request goes through PepePlatformFacade, and most
 * success paths end in CacheUpdate, with extra messages raised for purchases, crate assignment,
 * rewards and level-ups. Thrift2PlayerItem is the one place where transport lists become
 * PlayerItem objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Cleanup;
using Pepe.Client.Services.Service.Crate;
using Pepe.Client.Services.Service.Mission.Action;
using Pepe.Client.Services.Service.PlayerItem;
using Pepe.Client.Services.Service.Recipe.Character;
using Pepe.Client.Services.Service.Recipe.Consumable.Potion;
using Pepe.Client.Services.Service.Recipe.Crate;
using Pepe.Client.Services.Service.Recipe.Player;
using Pepe.Client.Services.Service.Recipe.Placeable.Building;
using Pepe.Client.Services.Service.Tutorial;
using Pepe.Client.Services.Transport.Crate.V1;
using Pepe.Client.Services.Transport.Data.Game.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.QualifiedResource.CharacterPiece;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Resource.QualifiedResource.Material;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Token;
using Pepe.Client.Services.Transport.Data.Player.Item.Counter.Payment;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Delivery;
using Pepe.Client.Services.Transport.Data.Player.Item.Goal;
using Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Vanity;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Raid;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Revenge;
using Pepe.Client.Services.Transport.Data.Player.Item.Region;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;
using Pepe.Client.Services.Transport.Data.Player.Item.Skill;
using Pepe.Client.Services.Transport.Data.Player.Item.Skin;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.Mission.V1.Action;
using Pepe.Client.Services.Transport.PlayerModel;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Character;
using Pepe.Client.Services.Transport.Recipe.Consumable.Potion;
using Pepe.Client.Services.Transport.Recipe.Crate;
using Pepe.Client.Services.Transport.Recipe.Player;
using Pepe.Client.Services.Transport.Recipe.Placeable.Building;
using Pepe.Client.Services.Transport.Simple;
using Pepe.Client.Services.Transport.Tutorial;
using Pepe.Platform.Service.Bank;
using Thrift.Collections;
using Thrift.Protocol;
using ErrorResponse = Pepe.Client.Services.Common.Model.Response.ErrorResponse;
using TPlayerAction = Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action.TPlayerAction;
using TPlayerRevenge = Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Revenge.TPlayerRevenge;
using TPlayerVanity = Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Vanity.TPlayerVanity;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;

namespace Branevia.Pepe.Core.PepePlatform
{
    /// <summary>
    /// Client-side inventory built on the IPlayerInventory base. Most lookups read _playerItemsList
    /// directly, so they assume InitResponseOk has already filled it. GetItemsByType is the only
    /// lookup that checks for null.
    /// </summary>
    public class PlayerInventory : IPlayerInventory
    {
        /// <summary>
        /// Null until the first CacheUpdate. On the first response the whole list is replaced.
        /// After that it is changed in place: items are removed by PlayerItemId, updated through
        /// Copy, or appended. GetAllItems hands out this same list object.
        /// </summary>
        private List<PlayerItem> _playerItemsList;
		/// <summary>
		/// Keys of requests still in flight. RequestUpgradePlayerLevel keys by recipe id and
		/// RequestUnlockCharacter keys by character id, both in this one list. A repeat call with a
		/// key already present is dropped silently until the pending response or error removes the
		/// key.
		/// </summary>
		private readonly List<string> _claimedItems;
		/// <summary>
		/// Periodic reward definitions loaded in Initialize. Thrift2PlayerItem pairs each scheduled
		/// reward with its definition by ItemId.
		/// </summary>
		private readonly List<GIPeriodicReward> _periodicRewardList;
	    /// <summary>
	    /// Tutorial step definitions loaded in Initialize. Thrift2PlayerItem needs a matching entry
	    /// for every tutorial step it converts.
	    /// </summary>
	    private readonly List<GITutorialStep> _tutorialStepList;

        /// <summary>
        /// Item id placed at the front of the drop list raised with a LevelUpMessage, with an
        /// amount of 1.
        /// </summary>
        public const string ActionPointsId = "action_points";

        public PlayerInventory(ClientServices pParent)
            : base(pParent)
        {
			_claimedItems = new List<string>();
		    _periodicRewardList = new List<GIPeriodicReward>();
	        _tutorialStepList = new List<GITutorialStep>();
        }

        /// <summary>
        /// Sets off loading of the whole inventory. Initialized is set only once the list response
        /// has been handled in InitResponseOk.
        /// </summary>
        public override void Initialize()
        {
		    // The definition lists are filled ahead of the request because Thrift2PlayerItem looks
		    // definitions up in them while converting the response.
		    IGameItemService gameItemService = _parent.Get<BaseGameItemService>();
		    gameItemService.GetGameItemsByType(_periodicRewardList, GameItemType.PeriodicReward);
	        gameItemService.GetGameItemsByType(_tutorialStepList, GameItemType.TutorialStep);
            ListPlayerModels request = new ListPlayerModels(new TListPlayerModelsRequest(), InitResponseOk, ListPlayerItemsErrorCallback);
            PepePlatformFacade.Instance().MakeRequest(request);
			// Created empty here and filled by CharacterMissionsResponse with the action ids of
			// each character's missions.
			AvailableActions = new List<string>();
        }

        /// <summary>
        /// Handles the first full inventory list. The order of steps matters: the cache must be
        /// filled before missions are requested, and Initialized must still be false while that
        /// happens.
        /// </summary>
        private void InitResponseOk(TListPlayerModelsResponse obj)
        {
            // Initialized is still false here, so CacheUpdate replaces _playerItemsList with the
            // converted items and sends the full list to listeners. No removals apply to a first
            // load.
            CacheUpdate(Thrift2PlayerItem(obj), null);

            // One mission request is sent per owned character. Each response adds to
            // AvailableActions and merges the returned models.
            foreach (PlayerItem item in _playerItemsList.Where(i => i.Type == EPlayerItemType.Character)) {
                RequestCharacterMissions(item.PlayerItemId);
            }
            CleanUp();

            // Schedules SafeCleanUp as a repeating "inventory"/"clean_up" action with an interval
            // argument of 600, so later clean-ups skip matchmaking.
            ServiceFactory.Instance.Resolve<ActionScheduler>().ScheduleAction("inventory", "clean_up", 600, SafeCleanUp, true, true);

            // From this point on, every CacheUpdate merges into the existing list instead of
            // replacing it.
            Initialized = true;
        }

        /// <summary>
        /// Sends a Clean request. Its parsed response goes through CacheUpdateCallback, so any
        /// modified or removed models the server reports are applied to the cache. Failures are
        /// reported as critical inventory errors.
        /// </summary>
        public override void CleanUp()
        {
            PepePlatformFacade.Instance().MakeRequest(new Clean(null, ListPlayerItemsErrorCallback, CacheUpdateCallback));
        }

        /// <summary>
        /// Target of the scheduled action. It runs CleanUp only while matchmaking is Idle, so the
        /// periodic clean-up never fires during a search or match.
        /// </summary>
        private void SafeCleanUp()
        {
            if (ServiceFactory.Instance.Resolve<MatchMakingFacade>().Status == Model.EMatchmakingStatus.Idle) {
                CleanUp();
            }
        }

        /// <summary>
        /// Refetches specific player items by PlayerItemId and merges them into the cache. The
        /// callback gets the cached objects whose PlayerItemId was asked for, after the merge. Ids
        /// the server did not return still come back if they were cached, and unknown ids are
        /// simply missing.
        /// </summary>
        public override void RefreshInventoryItems(IEnumerable<string> items, Action<List<PlayerItem>> callback = null)
        {
            // The ids are copied into a list so the lambda below reads a fixed collection instead
            // of enumerating the caller's sequence again later.
            var itemsList = items.ToList();

            var request = new ListPlayerModelsByIds(
                new TListPlayerModelsByIdsRequest {
                    PlayerModelIds = itemsList
                },
                response => {
                    CacheUpdate(Thrift2PlayerItem(response), null);

                    if (callback != null) {
                        callback(_playerItemsList.Where(i => itemsList.Contains(i.PlayerItemId)).ToList());
                    }
                },
                ListPlayerItemsErrorCallback);

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Like RefreshInventoryItems, but keyed by ItemId (the game item definition id). The
        /// callback therefore gets every cached player item of those definitions, which can be more
        /// than one per id.
        /// </summary>
        public override void RefreshInventoryByItemId(List<string> items, Action<List<PlayerItem>> callback = null)
        {
            var request = new ListPlayerModelsByModelIds(
                new TListPlayerModelsByModelIdsRequest {
                    ModelIds = items
                },
                response => {
                    CacheUpdate(Thrift2PlayerItem(response), null);

                    if (callback != null) {
                        callback(_playerItemsList.Where(i => items.Contains(i.ItemId)).ToList());
                    }
                },
                ListPlayerItemsErrorCallback);

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Buys a building through its recipe. upgradeBuilding is false, so a successful response
        /// can raise a PurchasedItemMessage.
        /// </summary>
        public override void RequestAcquireBuilding(string itemId, string recipeId)
        {
            
            Action<ParsedServiceResponse<TProcessRecipeResponse>> responseHandler = response => ProcessRecipeBuildingPurchaseResponseCallback(response, itemId, false);

            ProcessAcquireBuildingRecipe request =
                new ProcessAcquireBuildingRecipe(
                    new TAcquireBuildingRecipeRequest {
                        RecipeId = recipeId,
                        BuildingId =
                            itemId
                    },
                    null, ListPlayerItemsErrorCallback, responseHandler);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Shared response path for buying and upgrading buildings, where buildingId is the ItemId
        /// of the building. It merges the response, asks for missions for each owned character
        /// listed as an owner of the house definition, and for purchases only, announces the new
        /// building with its drops.
        /// </summary>
        private void ProcessRecipeBuildingPurchaseResponseCallback(
            ParsedServiceResponse<TProcessRecipeResponse> obj,
            string buildingId,
            bool upgradeBuilding)
        {
            DebugLog.Message("building Id is " + buildingId, ELogCategory.Inventory);

            // The returned list holds only the models this response changed. They are the cached
            // instances, updated or newly added.
            var rcvdItems = CacheUpdate(obj);

            // The lookup returns null when buildingId is not a house definition. In that case no
            // mission requests are made.
            var house = _parent.Get<BaseGameItemService>().GetGameItemById<GIHouseBuilding>(buildingId, GameItemType.BuildingHouse);
            if (house != null) {
                // Characters are matched by ItemId against the house's OwnerIds, so every owned
                // copy of an owner character gets a mission request.
                foreach (PlayerItem character in _playerItemsList.Where(
                        i => i.Type == EPlayerItemType.Character && house.OwnerIds.Contains(i.ItemId))) {
                    DebugLog.Message("requesting missions to " + character.PlayerItemId, ELogCategory.Inventory);
                    RequestCharacterMissions(character.PlayerItemId);
                }
            }

            var building = rcvdItems.FirstOrDefault(item => item.ItemId == buildingId);
            // The message is sent only when the building itself came back in this response, the
            // call was a purchase rather than an upgrade, and someone is listening.
            if (building != null && !upgradeBuilding && PurchaseListeners != null) {
                // Drops with no matching model in the response become lightweight PlayerItems
                // carrying only ItemId and Quantity. Example: drops gold×50 and crate_c×1, with
                // modified models [building, gold]. The gold model comes from rcvdItems, and
                // crate_c becomes a new PlayerItem with Quantity 1.
                IEnumerable<PlayerItem> rewards = obj.ServiceResponse.ItemDrops.Where(
                        drop => rcvdItems.All(i => i.ItemId != drop.ItemId))
                    .Select(i => new PlayerItem {ItemId = i.ItemId, Quantity = i.Amount});

                PurchaseListeners(
                    new PurchasedItemMessage {NewItem = building, ItemDrops = rcvdItems.Where(i => obj.ServiceResponse.ItemDrops.Any(drop => drop.ItemId == i.ItemId)).Concat(rewards)});
            }
        }

        /// <summary>
        /// Levels the player up through a recipe, guarded by _claimedItems so only one request per
        /// recipe id is pending at a time. The key is removed in both callbacks before they do
        /// their own work.
        /// </summary>
        public override void RequestUpgradePlayerLevel(string recipeId)
        {
			if (_claimedItems.Contains(recipeId)) {
				return;
			}
			_claimedItems.Add (recipeId);
            ProcessUpgradePlayerLevelRecipe request =
                new ProcessUpgradePlayerLevelRecipe(
                    new TUpgradePlayerLevelRecipeRequest {RecipeId = recipeId}, null,
                    response => {
                        _claimedItems.Remove(recipeId);
                        ListPlayerItemsErrorCallback(response);
                    }, response => {
                        _claimedItems.Remove(recipeId);
                        ListPlayerLevelUpListResponseCallback(response);
                    });
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Sends the character level recipe. The result is applied only through
        /// CacheUpdateCallback, and no extra message is raised.
        /// </summary>
        public override void RequestUpgradeCharacterLevel(string characterId, string recipeId)
        {
            ProcessUpgradeCharacterLevelRecipe request =
                new ProcessUpgradeCharacterLevelRecipe(
                    new TUpgradeCharacterLevelRecipeRequest {
                        RecipeId = recipeId,
                        CharacterId = characterId
                    },
                    null, ListPlayerItemsErrorCallback,
                    CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Same pattern as RequestUpgradeCharacterLevel, using the quality upgrade recipe.
        /// </summary>
        public override void RequestUpgradeCharacterQuality(
            string characterId,
            string recipeId)
        {
            ProcessUpgradeCharacterQualityRecipe request =
                new ProcessUpgradeCharacterQualityRecipe(
                    new TUpgradeCharacterQualityRecipeRequest {
                        RecipeId = recipeId,
                        CharacterId = characterId
                    }, null, ListPlayerItemsErrorCallback,
                    CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Same pattern as RequestUpgradeCharacterLevel, using the evolution recipe.
        /// </summary>
        public override void RequestCharacterEvolution(string characterId, string recipeId)
        {
            ProcessUpgradeCharacterEvolutionRecipe request =
                new ProcessUpgradeCharacterEvolutionRecipe(
                    new TUpgradeCharacterEvolutionRecipeRequest {
                        RecipeId = recipeId,
                        CharacterId = characterId
                    }, null, ListPlayerItemsErrorCallback,
                    CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Each potion in the sequence counts as one cycle of its Id. Example: potions [p1, p1, p2]
        /// send {p1: 2, p2: 1}. An empty sequence sends an empty map.
        /// </summary>
        public override void RequestConsumePotions(string characterId, string recipeId, IEnumerable<GIPotion> potions)
        {
            var possionIdsAndCycles = new Dictionary<string, short>();
            foreach (var potion in potions) {
                if (!possionIdsAndCycles.ContainsKey(potion.Id)) {
                    possionIdsAndCycles.Add(potion.Id, 1);
                } else {
                    possionIdsAndCycles[potion.Id]++;
                }
            }
            ProcessConsumePotionRecipe request =
                new ProcessConsumePotionRecipe(
                    new TConsumePotionRecipeRequest {
                        CharacterId = characterId,
                        RecipeId = recipeId,
                        PotionIdsAndCycles = possionIdsAndCycles
                    }, null, ListPlayerItemsErrorCallback,
                    CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        public override void RequestAssignCrate(string playerCrateId, string playerBankId, List<string> defenderList)
        {
            // The bank is looked up by PlayerItemId. An id that is not cached, or that is not a
            // bank, makes the call return without a request. A null defender list does the same.
            var bank = _playerItemsList.Find(expr => expr.PlayerItemId == playerBankId) as PlayerItemBuildingBank;
            if (bank == null || defenderList == null) {
                return;
            }

            var defenderSet = new THashSet<string>();
            // The local bank takes the new defenders before the server answers, and this
            // assignment is not undone if the request fails.
            bank.Defenders = defenderList;
            // Copying into a THashSet merges duplicate character ids, because the request carries
            // a set.
            foreach (var defender in defenderList) {
                defenderSet.Add(defender);
            }
            AssignPlayerCrate request = new AssignPlayerCrate(
                new TAssignPlayerCrateToPlayerBankRequest {
                    PlayerCrateId = playerCrateId,
                    PlayerBankId = playerBankId,
                    PlayerCharacterIdSet = defenderSet
                }, null,
                ListPlayerItemsErrorCallback,
                response => ProcessCrateAssignResponseCallback(response, playerBankId, playerCrateId));
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Discards a crate. The server's changes, including any removal, are applied through
        /// CacheUpdateCallback.
        /// </summary>
        public override void RequestDiscardCrate(string playerCrateId)
        {
            DiscardPlayerCrate request =
                new DiscardPlayerCrate(new TDiscardPlayerCrateRequest {
                    PlayerCrateId = playerCrateId
                }, null, ListPlayerItemsErrorCallback, CacheUpdateCallback);

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// The raw-response callback raises reward and unassignment messages. The parsed-response
        /// callback merges the changed models into the cache.
        /// </summary>
        public override void RequestOpenCrate(string bankItemId, string playerCrateId, string recipeId)
        {
            ProcessOpenCrateRecipe request =
                    new ProcessOpenCrateRecipe(
                        new TOpenCrateRecipeRequest {
                            PlayerCrateId = playerCrateId,
                            RecipeId = recipeId
                        },
                        response => ProcessRecipeOpenCrateResponseCallback(response, bankItemId, playerCrateId), ListPlayerItemsErrorCallback,
                        CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Same flow as RequestOpenCrate, but with the instant-open recipe request.
        /// </summary>
        public override void RequestInstantOpenCrate(string bankItemId, string playerCrateId, string recipeId)
        {
            ProcessInstantOpenCrateRecipe request =
                new ProcessInstantOpenCrateRecipe(
                    new TInstantOpenCrateRecipeRequest {
                        PlayerCrateId = playerCrateId,
                        RecipeId = recipeId
                    },
                    response => ProcessRecipeOpenCrateResponseCallback(response, bankItemId, playerCrateId), ListPlayerItemsErrorCallback,
                    CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Raises a RewardDropMessage with every drop from the opened crate. When bankItemId is
        /// given, it also raises an unassigned AssignCrateMessage and clears that bank's defenders.
        /// </summary>
        private void ProcessRecipeOpenCrateResponseCallback(TProcessRecipeResponse obj, string bankItemId, string playerCrateId)
        {
			var rewardDropList = obj.ItemDrops.Select(i => new GIItemDropEntity(i.ItemId, i.Amount, i.IsSpecial)).ToList();

            PlayerItemBuildingBank bank = null;
            MessageRouter.RaiseMessage(new RewardDropMessage(rewardDropList));

            if (!string.IsNullOrEmpty(bankItemId)) {
                // The bank is found by ItemId, taking the first cached match. The crate is found
                // by PlayerItemId and is null if it is no longer cached.
                bank = GetItemByItemId(bankItemId) as PlayerItemBuildingBank;
                MessageRouter.RaiseMessage(new AssignCrateMessage
                                               {
                                                   Assigned = false,
                                                   CratePlayerItem = GetItemByPlayerItemId(playerCrateId) as PlayerItemCrate,
                                                   BankPlayerItem = bank
                                               });
            }
            if (bank != null) {
                // Passing null defenders sends an empty set, which clears every defender on that
                // bank.
                UpdateBankDefenders(bank.PlayerItemId, null, null);
            }

        }

        /// <summary>
        /// Replaces a bank's defender set on the server. The bank is found by PlayerItemId, and an
        /// unknown id returns without sending anything. Null defenders become an empty list, so
        /// they clear the set.
        /// </summary>
        public override void UpdateBankDefenders(string bankPlayerItemId, List<string> defenders, Action successCallback = null)
        {
            var bank = _playerItemsList.Find(expr => expr.PlayerItemId == bankPlayerItemId) as PlayerItemBuildingBank;
            if (bank == null) {
                return;
            }
            if (defenders == null) {
                defenders = new List<string>();
            }
			var defenderSet = new THashSet<string>();
			// The local list is updated at once and stays that way whatever the server answers.
			bank.Defenders = defenders;
			foreach (var defender in defenders) {
				defenderSet.Add(defender);
			}

			UpdatePlayerBankDefenders request = new UpdatePlayerBankDefenders(
                new TUpdatePlayerBankDefendersRequest {
                    PlayerBankId = bankPlayerItemId,
                    Defenders = defenderSet
                }, obj => UpdateDefendersCallback(obj, successCallback), UpdateDefendersErrorCallback);

			PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// The success callback runs only when the server returns true. A false result does
        /// nothing.
        /// </summary>
        private void UpdateDefendersCallback(TBoolean obj, Action successCallback)
        {
            if (obj.Value) {
                if (successCallback != null) {
                    successCallback();
                }
            }
        }

        /// <summary>
        /// Only logs a warning. For code 299 the custom error is added to the message.
        /// </summary>
        private void UpdateDefendersErrorCallback(ErrorResponse obj)
        {
            string extraInfo = obj.Code == 299 ? obj.customError.ToString() : string.Empty;
            DebugLog.Warning("Can't set bank defenders : "+ obj.Code + " " + extraInfo, ELogCategory.Inventory);
        }
        /// <summary>
        /// Unlocks a character through a recipe, guarded by _claimedItems on the character id so a
        /// second tap is ignored while the first request is pending.
        /// </summary>
        public override void RequestUnlockCharacter(string characterId, string recipeId)
        {
			if (_claimedItems.Contains(characterId)) {
				return;
			}
			_claimedItems.Add(characterId);
            ProcessUnlockCharacterRecipe request =
                new ProcessUnlockCharacterRecipe(
                    new TUnlockCharacterRecipeRequest {
                        RecipeId = recipeId,
                        CharacterId = characterId
                    }, null, response => {
						_claimedItems.Remove(characterId);
						ListPlayerItemsErrorCallback(response);
					}, response => {
						_claimedItems.Remove(characterId);
						ProcessRecipeUnlockCharacterResponseCallback(response, characterId);
					});
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// Announces the unlock and requests missions only when the new character, matched by
        /// ItemId, is among the modified models. Otherwise the merge is the only effect.
        /// </summary>
        private void ProcessRecipeUnlockCharacterResponseCallback(
            ParsedServiceResponse<TProcessRecipeResponse> obj,
            string newCharacterId)
        {
            var rcvdItems = CacheUpdate(obj);
            var newCharacter = rcvdItems.FirstOrDefault(item => item.ItemId == newCharacterId);
            if (newCharacter == null) {
                return;
            }

            if (PurchaseListeners != null) {
                // Unlocks carry no drop list, so ItemDrops is empty rather than null.
                PurchaseListeners(new PurchasedItemMessage {
                    NewItem = newCharacter, ItemDrops = new List<PlayerItem>()
                });
            }

            RequestCharacterMissions(newCharacter.PlayerItemId);
        }

        /// <summary>
        /// Upgrades an owned building, then reuses the purchase handler with upgradeBuilding true.
        /// That handler requests missions for the house's owners but sends no PurchasedItemMessage.
        /// </summary>
        public override void RequestUpgradeBuilding(string playerItemId, string recipeId)
        {
            ProcessUpgradeBuildingRecipe request =
                new ProcessUpgradeBuildingRecipe(
                    new TUpgradeBuildingRecipeRequest {RecipeId = recipeId, PlayerBuildingId = playerItemId}, null,
                    ListPlayerItemsErrorCallback, response => {
                        // The building's ItemId is read from the cache when the response arrives,
                        // so the item must still be cached under playerItemId at that time.
                        string buildingId = _playerItemsList.Find(i => i.PlayerItemId == playerItemId).ItemId;
                        ProcessRecipeBuildingPurchaseResponseCallback(response, buildingId, true);
                    });
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// A null step is ignored. BeginTime is set locally from server time before the request
        /// goes out.
        /// </summary>
        public override void RequestTutorialStepStart(PlayerItemTutorialStep step)
        {
            if (step != null)
            {
                step.BeginTime = _parent.Get<Services.GlobalTime.IGlobalTime>().ServerTime();

                StartStep request =
                    new StartStep(new TStartStepRequest
                        {
                            PlayerTutorialStepIdentifier = step.PlayerItemId
                        },
                        null, ListPlayerItemsErrorCallback, CacheUpdateCallback);
                PepePlatformFacade.Instance().MakeRequest(request);
            }
        }

        /// <summary>
        /// The local end time is written at the zero-based index, and the request sends index + 1
        /// as SubstepId. Example: index 0 sends SubstepId 1. The index must be within EndTimes.
        /// </summary>
        public override void RequestTutorialStepComplete(PlayerItemTutorialStep step, int index)
        {
            if (step != null)
            {
                step.EndTimes[index] = _parent.Get<Services.GlobalTime.IGlobalTime>().ServerTime();
                CompleteStep request =
                    new CompleteStep(new TCompleteStepRequest
                    {
                        PlayerTutorialStepIdentifier = step.PlayerItemId,
                        SubstepId = index + 1
                    },
                    null, ListPlayerItemsErrorCallback, OnTutorialStepCompleted);
                PepePlatformFacade.Instance().MakeRequest(request);
            }
        }

        /// <summary>
        /// Merges the completed step's changes, then raises a RewardDropMessage only if the
        /// response carries at least one drop.
        /// </summary>
        private void OnTutorialStepCompleted(ParsedServiceResponse<TCompleteStepResponse> obj)
        {
            CacheUpdate(obj);

            if(obj.ServiceResponse != null && obj.ServiceResponse.ItemDrops != null && obj.ServiceResponse.ItemDrops.Any())
                MessageRouter.RaiseMessage(new RewardDropMessage(obj.ServiceResponse.ItemDrops.Select(i => new GIItemDropEntity(i.ItemId, i.Amount, i.IsSpecial)).ToList()));
        }

        /// <summary>
        /// Linear scan that returns the first cached item with this definition id. Other copies
        /// with the same ItemId are not returned. The result is null when none is found.
        /// </summary>
        public override PlayerItem GetItemByItemId(string item)
        {
            for (int i = 0; i < _playerItemsList.Count; i++) {
                if (_playerItemsList[i].ItemId == item) {
                    return _playerItemsList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan by the unique player item id. The result is null when not found.
        /// </summary>
        public override PlayerItem GetItemByPlayerItemId(string item)
        {
            for (int i = 0; i < _playerItemsList.Count; i++) {
                if (_playerItemsList[i].PlayerItemId == item) {
                    return _playerItemsList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns every cached item whose ItemId is in the set, including several copies of one
        /// definition. For each cached item, the given sequence is searched again.
        /// </summary>
        public override List<PlayerItem> GetItemsByItemId(IEnumerable<string> items)
        {
            return _playerItemsList.Where(i => items.Contains(i.ItemId)).ToList();
        }

        /// <summary>
        /// The only lookup that works before the first load: with no list yet, it returns an empty
        /// list.
        /// </summary>
        public override List<PlayerItem> GetItemsByType(EPlayerItemType type)
        {
            if(_playerItemsList != null)
                return _playerItemsList.Where(item => item.Type == type).ToList();
            return new List<PlayerItem>();
        }

        /// <summary>
        /// Sends the new client data, then writes it to the cached item and notifies listeners at
        /// once, without waiting for the server. The error callback is empty, so a failed update
        /// leaves the local value in place.
        /// </summary>
        public override void UpdateItemMetadata(string playerItemId, string data)
        {
            var request = new UpdatePlayerModelClientData(
                new TUpdatePlayerItemClientDataRequest {
                    PlayerItemId = playerItemId,
                    ClientData = data
                }, UpdatePlayerItemClientDataResponseCallback, UpdatePlayerItemClientDataErrorCallback,
                CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(request);

            var item = GetItemByPlayerItemId(playerItemId);
            if (item != null) {
                item.ClientData = data;

                if (InventoryListeners != null) {
                    InventoryListeners(new InventoryItemsMessage {
                        Items = new List<PlayerItem> {item}
                    });
                }
            }
        }

        /// <summary>
        /// Changes the cache only; nothing is sent to the server. It lowers the first item with
        /// this ItemId and clamps at zero. Example: quantity 3 minus 5 gives 0. A missing item also
        /// returns 0.
        /// </summary>
        public override int ConsumeItem(string item, int quantity)
        {
            var playerItem = _playerItemsList.FirstOrDefault(e => e.ItemId == item);
            if (playerItem != null) {
                playerItem.Quantity = UnityEngine.Mathf.Max(0, playerItem.Quantity - quantity);
                return playerItem.Quantity;
            }
            return 0;
        }

        /// <summary>
        /// Handles the level-up response. If no model changed it raises nothing. Otherwise it
        /// raises a LevelUpMessage whose drops begin with the action-points entry.
        /// </summary>
        private void ListPlayerLevelUpListResponseCallback(ParsedServiceResponse<TProcessRecipeResponse> obj)
        {
            var rcvdItems = CacheUpdate(obj);

			if(!rcvdItems.Any())
				return;

            List<GIItemDropEntity> rewardDrops = new List<GIItemDropEntity>(obj.ServiceResponse.ItemDrops
                .Select(item => new GIItemDropEntity(item)));
            
            rewardDrops.Insert(0, new GIItemDropEntity(ActionPointsId, 1, false));
            
            MessageRouter.RaiseMessage(new LevelUpMessage {
                Experience = rcvdItems
                .FirstOrDefault(i => i.Type == EPlayerItemType.Experience) as PlayerItemExperience,
                ItemDrops = rewardDrops,
                ModifiedItems = rcvdItems
            });
        }

        /// <summary>
        /// Fires with an empty InventoryClientData on every success response, whatever the returned
        /// boolean.
        /// </summary>
        private void UpdatePlayerItemClientDataResponseCallback(TBoolean obj)
        {
            if (InventoryClientDataReceived != null) {
                InventoryClientDataReceived(new InventoryClientData());
            }
        }

        private void UpdatePlayerItemClientDataErrorCallback(ErrorResponse obj)
        {
        }

        /// <summary>
        /// Raises an assigned AssignCrateMessage only when the bank is among the modified models.
        /// The crate in the message is null if it did not change in this response.
        /// </summary>
        private void ProcessCrateAssignResponseCallback(
            ParsedServiceResponse<TAssignPlayerCrateToPlayerBankResponse> obj, string playerBankId,
            string playerCrateId)
        {
            var rcvdItems = CacheUpdate(obj);
            if (rcvdItems.Any(i => i.PlayerItemId == playerBankId)) {
                DebugLog.Message("Crate assing success", ELogCategory.Inventory);

                MessageRouter.RaiseMessage(
                    new AssignCrateMessage{
                        Assigned = true,
                        CratePlayerItem = rcvdItems.FirstOrDefault(i => i.PlayerItemId == playerCrateId) as PlayerItemCrate,
                        BankPlayerItem = rcvdItems.FirstOrDefault(i => i.PlayerItemId == playerBankId) as PlayerItemBuildingBank
                    });
            }
        }

        /// <summary>
        /// Asks for a character's drawn actions. A failure only logs a warning; unlike the other
        /// requests, it does not raise a critical error.
        /// </summary>
        public override void RequestCharacterMissions(string playerItemId)
        {
            TListDrawnActionsRequest request = new TListDrawnActionsRequest {PlayerCharacterId = playerItemId};
            var list = new ListDrawnActions(request, null,
                error => { DebugLog.Warning("fail to request actions for " + playerItemId, ELogCategory.Inventory); }, CharacterMissionsResponse);
            PepePlatformFacade.Instance().MakeRequest(list);
        }

        /// <summary>
        /// The message wraps the live cache list, so callers see later changes and any change they
        /// make alters the cache.
        /// </summary>
        public override InventoryItemsMessage GetAllItems()
        {
            return new InventoryItemsMessage {Items = _playerItemsList};
        }

        /// <summary>
        /// Adds each action id to AvailableActions without duplicates, then merges the response.
        /// Ids are never removed here.
        /// </summary>
        private void CharacterMissionsResponse(ParsedServiceResponse<TListDrawnActionsResponse> obj)
        {
            foreach (TAction action in obj.ServiceResponse.ActionList) {
				if (!AvailableActions.Contains (action.Id)) {
					AvailableActions.Add (action.Id);
				}
            }
            CacheUpdate(obj);
		}

        /// <summary>
        /// Success handler for requests whose only result is cache changes.
        /// </summary>
        public override void CacheUpdateCallback(ParsedServiceResponse obj)
        {
            CacheUpdate(obj);
        }

        /// <summary>
        /// Converts the response's modified models and, when present, its removed ids, then merges
        /// both into the cache.
        /// </summary>
        public override List<PlayerItem> CacheUpdate(ParsedServiceResponse obj)
        {
            return CacheUpdate(Thrift2PlayerItem(obj.ModifiedPlayerModels), (ICollection<string>) obj.RemovedItemsIds == null ? null : obj.RemovedItemsIds.ToList());
        }

        /// <summary>
        /// Applies server changes to the cache and returns the items that were updated or added.
        /// Removed items are never reported to listeners. The first-load path returns an empty list
        /// even though it notifies with the whole inventory.
        /// </summary>
        public override List<PlayerItem> CacheUpdate(List<PlayerItem> rcvdItems, ICollection<string> removedItems)
        {
            // Initialize notification list
            var notificationList = new List<PlayerItem>();

            // Remove the deleted items
            if ((removedItems != null) && (removedItems.Any()))
            {
                // Removal is by PlayerItemId and runs before the merge, so an id that is both
                // removed and modified in the same response is added again.
                _playerItemsList.RemoveAll(i => removedItems.Contains(i.PlayerItemId));
            }

            // Update the local inventory
            if (!Initialized)    // No need to compare on the first inventory request
            {
                _playerItemsList = rcvdItems.ToList();

                if (InventoryListeners != null && _playerItemsList.Any()) {
                    InventoryListeners(
                        new InventoryItemsMessage {
                            Items = _playerItemsList
                        });
                }
            } else if(rcvdItems.Any()) {
                foreach (var newItem in rcvdItems) {
                    // Existing objects are kept and refreshed through Copy, so references held
                    // elsewhere see the new values. Example: cached [A], received [A', B]: A takes
                    // A's data and B is appended. Listeners and the caller get [A, B].
                    var oldItem = _playerItemsList.Find(i => i.PlayerItemId == newItem.PlayerItemId);
                    if (oldItem != null) {
                        oldItem.Copy(newItem);
                        notificationList.Add(oldItem);
                    }
                    else {
                        _playerItemsList.Add(newItem);
                        notificationList.Add(newItem);
                    }
                }

                if (InventoryListeners != null && notificationList.Any()) {
                    InventoryListeners(
                        new InventoryItemsMessage {
                            Items = notificationList
                        });
                }
            }
            return notificationList;
        }

        /// <summary>
        /// Every inventory request routes its failures here. The error is mapped to an
        /// Inventory-group service error and reported as critical.
        /// </summary>
        private void ListPlayerItemsErrorCallback(ErrorResponse msg)
        {
            NotifyCriticalError(Errors.ServiceErrors.ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Inventory, msg));
        }

        /// <summary>
        /// Flattens a list response into PlayerItem objects. Each non-null section adds its entries
        /// in the order of the checks below, so sections the server leaves out are skipped.
        /// </summary>
        private List<PlayerItem> Thrift2PlayerItem(TListPlayerModelsResponse msg)
        {
            var  list = new List<PlayerItem>();
            
            if (msg.PlayerActionListResponse != null) {
                list.AddRange(msg.PlayerActionListResponse
                    .PlayerActionList.Select(item => new PlayerItemAction(item)));
            }

            if (msg.PlayerBankListResponse != null) {
                list.AddRange(
                    msg.PlayerBankListResponse.PlayerBankList.Select(
                        item => new PlayerItemBuildingBank(item)));
            }

            // Houses have no dedicated item class here. They become a plain PlayerItemBuilding
            // tagged with SubType House.
            if (msg.PlayerHouseListResponse != null) {
                list.AddRange(
                    msg.PlayerHouseListResponse.PlayerHouseList.Select(
                        item =>
                        new PlayerItemBuilding {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData,
                            SubType = EBuildingSubtype.House,
                            Level = item.Level
                        }));
            }

            if (msg.PlayerCharacterListResponse != null) {
                list.AddRange(
                    msg.PlayerCharacterListResponse.PlayerCharacterList.Select(
                        item => new PlayerItemCharacter(item)));
            }

            // Plain stackable kinds get only id, definition id, Type, quantity and client data.
            if (msg.PlayerCharacterPieceListResponse != null) {
                list.AddRange(
                    msg.PlayerCharacterPieceListResponse.PlayerCharacterPieceList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.CharacterPiece,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerCrateListResponse != null) {
                list.AddRange(
                   msg.PlayerCrateListResponse.PlayerCrateList.Select(
                        item => new PlayerItemCrate(item)));
            }

            if (msg.PlayerCurrencyListResponse != null) {
                list.AddRange(
                    msg.PlayerCurrencyListResponse.PlayerCurrencyList.Select(
                        item =>
                        new Business.Gameplay.Inventory.PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Currency,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerDefenseLogEntryListResponse != null) {
                list.AddRange(
                    msg.PlayerDefenseLogEntryListResponse.PlayerDefenseLogEntryList
                        .Select(item => new PlayerItemDefenseLog(item)));
            }

            if (msg.PlayerAccountProgressionListResponse != null) {
                list.AddRange(
                    msg.PlayerAccountProgressionListResponse.PlayerAccountProgressionList
                        .Select(item => new PlayerItemExperience(item)));
            }

            if (msg.PlayerMaterialListResponse != null) {
                list.AddRange(
                    msg.PlayerMaterialListResponse.PlayerMaterialList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Material,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerPaymentCounterListResponse != null) {
                list.AddRange(
                    msg.PlayerPaymentCounterListResponse.PlayerPaymentCounterList.Select(
                        item => new PlayerItemPaymentCounter(item)));
            }

            if (msg.PlayerPotionListResponse != null) {
                list.AddRange(
                    msg.PlayerPotionListResponse.PlayerPotionList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Potion,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerRegionListResponse != null) {
                list.AddRange(
                    msg.PlayerRegionListResponse.PlayerRegionList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Region,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerSkillListResponse != null) {
                list.AddRange(
                    msg.PlayerSkillListResponse.PlayerSkillList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Skill,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerSkinListResponse != null) {
                list.AddRange(
                    msg.PlayerSkinListResponse.PlayerSkinList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Skin,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerTokenListResponse != null) {
                list.AddRange(
                    msg.PlayerTokenListResponse.PlayerTokenList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Token,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

            if (msg.PlayerVanityListResponse != null) {
                list.AddRange(
                    msg.PlayerVanityListResponse.PlayerVanityList.Select(
                        item =>
                        new PlayerItem {
                            PlayerItemId = item.Id,
                            ItemId = item.ItemId,
                            Type = EPlayerItemType.Vanity,
                            Quantity = item.Quantity,
                            ClientData = item.ClientData
                        }));
            }

			// Each scheduled reward is paired with its definition by ItemId. A missing definition
			// passes null to the constructor.
			if (msg.ScheduledPeriodicRewardListResponse != null && msg.ScheduledPeriodicRewardListResponse.ScheduledPeriodicRewardList.Any()) {
                list.AddRange(
					msg.ScheduledPeriodicRewardListResponse.ScheduledPeriodicRewardList.Select(
						item => new PlayerScheduledPeriodicReward(_periodicRewardList.FirstOrDefault(i => i.Id == item.ItemId), item)));
			}

			// The outer response object is null-checked, like the other sections. First()
			// throws if a step's ItemId has no matching tutorial step game item loaded in
			// Initialize.
			if (msg.PlayerTutorialStepListResponse != null && msg.PlayerTutorialStepListResponse.PlayerTutorialStepList != null && msg.PlayerTutorialStepListResponse.PlayerTutorialStepList.Any())
			{
                list.AddRange(
					msg.PlayerTutorialStepListResponse.PlayerTutorialStepList.Select(
						item => new PlayerItemTutorialStep(item, _tutorialStepList.First(i => i.Id == item.ItemId))));
			}

            // Regular and Npmt raids both become PlayerItemRaid, so they are not told apart in the
            // cache.
            if (msg.PlayerRaidListResponse != null) {
                list.AddRange(
               		msg.PlayerRaidListResponse.PlayerRaidList.Select(
                        item => new PlayerItemRaid(item)));
            }

            if (msg.PlayerNpmtRaidListResponse != null) {
                list.AddRange(
               		msg.PlayerNpmtRaidListResponse.PlayerNpmtRaidList.Select(
                        item => new PlayerItemRaid(item)));
            }

            if (msg.PlayerRevengeListResponse != null) {
                list.AddRange(
                    msg.PlayerRevengeListResponse.PlayerRevengeList.Select(
                        item => new PlayerItemRevenge(item)));
            }

            if (msg.PlayerDeliverySlotListResponse != null) {
                list.AddRange(
                    msg.PlayerDeliverySlotListResponse.PlayerDeliverySlotList.Select(
                        item => new PlayerItemDeliverySlot(item)));
            }

            if (msg.PlayerDeliveryAreaListResponse != null) {
                list.AddRange(
                    msg.PlayerDeliveryAreaListResponse.PlayerDeliveryAreaList.Select(
                        item => new PlayerItemDeliveryArea(item)));
            }

            // Goals are stored as PlayerGoal objects alongside the other items.
            if (msg.PlayerGoalListResponse != null) {
                list.AddRange(
                    msg.PlayerGoalListResponse.PlayerGoalList.Select(
                        item => new PlayerGoal(item)));
            }

            return list;
        }
    }
}
