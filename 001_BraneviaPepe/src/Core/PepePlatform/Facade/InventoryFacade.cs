/*
 * Keeps a client-side view of the player's inventory and turns player actions into inventory
 * requests. Initialize resolves the inventory and game-item services, builds the currency, token
 * and experience filters, feeds them the full inventory once, and then subscribes to inventory and
 * message-router events. Each inventory update goes through OnInventoryItemsMessage, which
 * refreshes the filters, tries automatic player and character level-ups, records feature unlocks
 * and then re-raises the message. The building, level and unlock methods check recipe ingredients
 * against cached quantities, deduct them locally first and then send the server request. Dispose
 * undoes the subscriptions made by Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.UI.Base;
using Branevia.DataStructures;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Battle.Common;
#pragma warning disable 618

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
	public class InventoryFacade : IDisposable
	{
		#region PlayerFeature
		/// <summary>
		/// Five unlock flags, one per unlocker item type; each is set once by EvaluateNewFeature
		/// and never cleared.
		/// </summary>
		internal struct PlayerFeature
		{
			public bool CompetitivePlay;
			public bool Alliance;
			public bool Bank;
			public bool Leaderboards;
			public bool SoloStarCrate;

			/// <summary>
			/// Lets UpdatePlayerFeatures stop scanning items once every flag is set.
			/// </summary>
			public bool AreAllFeaturesEnabled
			{
				get
				{
					return Alliance && CompetitivePlay && Bank && Leaderboards && SoloStarCrate;
				}
			}
		}
		#endregion //PlayerFeature

		#region TokenFilter

		/// <summary>
		/// Caches the ids of the four token kinds found in the game-item catalog, and the player's
		/// current count for each, taken from inventory updates.
		/// </summary>
		public class TokenFilter
		{
			readonly IPlayerInventory _inventory;

			public TokenFilter(Branevia.Pepe.Core.PepePlatform.Services.GameItem.BaseGameItemService gameItem)
			{
				// The inventory is resolved here rather than passed in, so the client services
				// must already be registered when the filter is built.
				_inventory = ServiceFactory.Instance.Resolve<ClientServices>()
					.Get<IPlayerInventory>();

				Initialize(gameItem);
			}

			public int Tickets { get; private set; }
			public string TickedId { get; private set; }

			public int GoldenTickets { get; private set; }
			public string GoldenTickedId { get; private set; }

			public int BattleEnergy { get; private set; }
			public string BattleEnergyId { get; private set; }

			public int CampaignEnergy { get; private set; }
			public string CampaignEnergyId { get; private set; }

			#region Public Methods

			/// <summary>
			/// Deducts the regular and golden tickets a gacha recipe lists, each only if the cached
			/// count is positive, then raises one InventoryItemsMessage with the changed items. If
			/// the recipe lists neither ticket, nothing is consumed and no message is raised.
			/// </summary>
			public void ConsumeTicket(GIRecipeOpenGacha recipe)
			{
				List<string> changedItensList = new List<string>();

				RecipeIngredient ticket = recipe.Ingredients.Find(i => i.ItemId == TickedId);

				if (ticket != null && Tickets > 0)
				{
					// We updated our reference
					Tickets = _inventory.ConsumeItem(TickedId, ticket.Amount);
					changedItensList.Add(TickedId);
				}

				RecipeIngredient goldenTicket = recipe.Ingredients.Find(i => i.ItemId == GoldenTickedId);

				if (goldenTicket != null && GoldenTickets > 0)
				{
					// We updated our reference
					GoldenTickets = _inventory.ConsumeItem(GoldenTickedId, goldenTicket.Amount);
					changedItensList.Add(GoldenTickedId);
				}

				// Only raised when at least one ticket was taken, so an empty message is never
				// sent.
				if (changedItensList.Count > 0)
					MessageRouter.RaiseMessage(new InventoryItemsMessage()
					{
						Items = new List<PlayerItem>(_inventory.GetItemsByItemId(changedItensList))
					});
			}

			/// <summary>
			/// Rolls back a local ticket deduction by asking the inventory to refresh every
			/// ingredient id of the recipe, not only the tickets; no callback is passed.
			/// </summary>
			public void UndoConsumeTicket(GIRecipeOpenGacha recipe)
			{
				// The pooled list is returned when the using block ends, so it must not be kept
				// after the refresh call.
				using (var changedItensList = PooledList<string>.Get())
				{
					for (int i = 0; i < recipe.Ingredients.Count; i++)
					{
						changedItensList.Add(recipe.Ingredients[i].ItemId);
					}

					_inventory.RefreshItemByUniqueId(changedItensList, null);
				}
			}
			#endregion

			#region Private Methods

			/// <summary>
			/// Maps each token in the catalog to one of four id slots by its behaviour. If two
			/// tokens share a behaviour, the later one wins.
			/// </summary>
			void Initialize(Branevia.Pepe.Core.PepePlatform.Services.GameItem.BaseGameItemService gameItem)
			{
				var tokens = gameItem.GetGameItemsSourceByType(GameItemType.Token);

				for (int i = 0; i < tokens.Count; ++i)
				{
					var token = tokens[i] as GIToken;

					if (token != null)
						switch (token.Behaviour)
						{
							case TokenBehaviour.PvP:
								BattleEnergyId = token.Id;
								break;
							case TokenBehaviour.SpinRefill:
								TickedId = token.Id;
								break;
							case TokenBehaviour.PremiumSpinRefill:
								GoldenTickedId = token.Id;
								break;
							case TokenBehaviour.PvE:
								CampaignEnergyId = token.Id;
								break;
							default:
								// Any token behaviour outside the four handled cases aborts
								// construction of the filter, and with it Initialize.
								throw new ArgumentOutOfRangeException();
						}
				}
			}

			/// <summary>
			/// Only Token-type items are considered; items absent from the list keep their previous
			/// counts, so a partial update never zeroes a count.
			/// </summary>
			public void Update(List<PlayerItem> items)
			{
				for (int i = 0; i < items.Count; ++i)
				{
					var item = items[i];
					if (item.Type == EPlayerItemType.Token)
					{
						if (item.ItemId == TickedId)
							Tickets = item.Quantity;
						else if (item.ItemId == GoldenTickedId)
							GoldenTickets = item.Quantity;
						else if (item.ItemId == BattleEnergyId)
							BattleEnergy = item.Quantity;
						else if (item.ItemId == CampaignEnergyId)
							CampaignEnergy = item.Quantity;
					}
				}
			}
			#endregion
		}
		#endregion

		#region CurrencyFilter

		/// <summary>
		/// Reads gold, gem and trophy ids from the catalog by currency behaviour; other behaviours
		/// are ignored. Each catalog entry is cast directly, so every Currency entry must be a
		/// GICurrency.
		/// </summary>
		public class CurrencyFilter
		{
			public CurrencyFilter(Branevia.Pepe.Core.PepePlatform.Services.GameItem.BaseGameItemService gameItem)
			{
				List<GIModel> list = gameItem.GetGameItemsSourceByType(GameItemType.Currency);
				for (int i = 0; i < list.Count; ++i)
				{
					var item = (GICurrency)list[i];
					switch (item.Behaviour)
					{
						case CurrencyBehaviour.SoftCurrency:
							GoldId = item.Id;
							break;
						case CurrencyBehaviour.HardCurrency:
							GemId = item.Id;
							break;
						case CurrencyBehaviour.Trophy:
							TrophyId = item.Id;
							break;
					}
				}
			}

			public int Gold { get; private set; }
			public string GoldId { get; private set; }

			public int Gem { get; private set; }
			public string GemId { get; private set; }

			public int Trophy { get; private set; }
			public string TrophyId { get; private set; }

			/// <summary>
			/// Each currency is looked up by id in the update list; when an id is missing the old
			/// amount is kept. Example: an update holding only gems leaves Gold and Trophy
			/// unchanged.
			/// </summary>
			public void Update(List<PlayerItem> items)
			{
				var goldItem = items.Find(item => item.ItemId == GoldId);
				if (goldItem != null)
					Gold = goldItem.Quantity;

				var trophyItem = items.Find(item => item.ItemId == TrophyId);
				if (trophyItem != null)
					Trophy = trophyItem.Quantity;

				var gemItem = items.Find(item => item.ItemId == GemId);
				if (gemItem != null)
					Gem = gemItem.Quantity;
			}
		}

		#endregion

		#region PlayerExperienceFilter
		/// <summary>
		/// Derives the player's level, XP to the next level and the energy caps for that level from
		/// the experience curve and the two level curves the progression item refers to.
		/// </summary>
		public class PlayerExperienceFilter
		{
			private readonly GIExperience _experience;
			private readonly GILevelCurve _battleEnergy;
			private readonly GILevelCurve _campaignEnergy;

			public PlayerExperienceFilter(BaseGameItemService modelServices)
			{
				// A missing AccountExperience entry is only logged, leaving AccountExpId null; the
				// PlayerProgression lookup below has no such guard.
				try
				{
					var item = modelServices.GetGameItemsSourceByType(GameItemType.AccountExperience)[0];
					AccountExpId = item.Id;
				}
				catch (Exception)
				{
					Debug.LogError("Player " + AccountSystem.Instance.AccountInfo.Login + " / " + AccountSystem.Instance.AccountInfo.Owner + " has no AccountExperience item.");
				}

				var playerProgression = modelServices.GetGameItemsSourceByType(GameItemType.PlayerProgression)[0] as GIPlayerProgression;

				if (playerProgression != null)
				{
					ProgressionItemId = playerProgression.Id;

					try
					{
						_experience = modelServices.GetGameItemsSourceByType(GameItemType.Experience)[0] as GIExperience;
					}
					catch (Exception)
					{
						Debug.LogError("Player " + AccountSystem.Instance.AccountInfo.Login + " / " + AccountSystem.Instance.AccountInfo.Owner + " has no Experience item.");
					}

					// The battle and campaign energy curves are picked from the level curves by
					// the ids the progression item references.
					var levels = modelServices.GetGameItemsSourceByType(GameItemType.LevelCurve);

					_battleEnergy = levels.Find(item => item.Id == playerProgression.BattleEnergyReference) as GILevelCurve;
					_campaignEnergy = levels.Find(item => item.Id == playerProgression.CampaignEnergyReference) as GILevelCurve;
				}

				// With no experience curve MaxLevel is 0, which makes PlayerLevelUp refuse every
				// level-up.
				if (_experience == null)
				{
					Debug.LogError("[PlayerExperienceFilter::MaxLevel] Player progression data not found");
					MaxLevel = 0;
				}
				else
				{
					MaxLevel = _experience.MaxLevel;
				}
			}
			public string ProgressionItemId { get; private set; }

			public int CurrentLevelXp { get; private set; }
			public int TargetLevelXp { get; private set; }
			public int TotalXp { get; private set; }
			public int Level { get; private set; }

			public string AccountExpId { get; private set; }
			public int MaxLevel { get; private set; }

			public int BattleEnergyTotal { get; private set; }
			public int CampaignEnergyTotal { get; private set; }

			#region Public Methods

			/// <summary>
			/// Uses the first Experience item in the list; if there is none, every value stays as
			/// it was.
			/// </summary>
			public void Update(List<PlayerItem> items)
			{
				var experience = items.Find(i => i.Type == EPlayerItemType.Experience) as PlayerItemExperience;

				if (experience != null)
				{
					CurrentLevelXp = experience.CurrentLevelExperience;
					TotalXp = experience.TotalExperience;
					Level = experience.Level;
					// ExperiencePerLevel is indexed by the current level. Example: with ten
					// entries, level 3 reads entry 3, while level 10 or higher gives 0.
					TargetLevelXp = Level < _experience.ExperiencePerLevel.Count ? _experience.ExperiencePerLevel[Level] : 0;

					int value;
					// A level missing from either energy curve gives a cap of 0 instead of an
					// error.
					BattleEnergyTotal = _battleEnergy.LevelCurve.TryGetValue(Level, out value) ? value : 0;

					int cValue;
					CampaignEnergyTotal = _campaignEnergy.LevelCurve.TryGetValue(Level, out cValue) ? cValue : 0;
				}
			}
			#endregion
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Forwards subscriptions straight to the inventory, so handlers can only be added after
		/// Initialize has set _inventory.
		/// </summary>
		public event Action<string> OnGameItemOverridesForCharacterUpdated
		{
			add
			{
				_inventory.OnGameItemOverridesUpdatedForCharacter += value;
			}
			remove
			{
				_inventory.OnGameItemOverridesUpdatedForCharacter -= value;
			}
		}

		#endregion

		#region Members

		IPlayerInventory _inventory;
		GameItemFacade _gameItems;
		RegionSetup _regionSetup;
		PlayerFeature _playerFeature;

		/// <summary>
		/// Item ids of characters whose level-up request has been sent, so repeated updates at the
		/// same XP do not send it again.
		/// </summary>
		List<string> _charactersPendingLevelUp = new List<string>();
		/// <summary>
		/// Player-item ids of buildings with an upgrade request in flight; an id is removed by the
		/// request's completion callback.
		/// </summary>
		HashSet<string> _buildingBeingUpgradedId = new HashSet<string>();

		#endregion

		public CurrencyFilter Currency { get; private set; }

		public TokenFilter Token { get; private set; }

		public PlayerExperienceFilter PlayerExperience { get; private set; }

		/// <summary>
		/// The order matters: the filters must exist before the first OnInventoryItemsMessage call,
		/// because it updates them. The full inventory is processed once before the listeners are
		/// attached, so later updates only carry changes.
		/// </summary>
		public void Initialize()
		{
			_gameItems = ServiceFactory.Instance.Resolve<GameItemFacade>();

			_inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();

			_regionSetup = RegionSetup.Instance;

			var modelService = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>();

			Currency = new CurrencyFilter(modelService);
			Token = new TokenFilter(modelService);
			PlayerExperience = new PlayerExperienceFilter(modelService);

			OnInventoryItemsMessage(_inventory.GetAllItems());
			_inventory.InventoryListeners += OnInventoryItemsMessage;
			_inventory.InventoryClientDataReceived += InventoryClientDataReceived;
			_inventory.PurchaseListeners += OnPurchasedItemsMessage;

			MessageRouter.AddListener<GachaDropMessage>(OnGachaDropMessageListerner);
			MessageRouter.AddListener<LevelUpMessage>(OnLevelUpMessageReceived);
		}

		/// <summary>
		/// Inventory handlers are only detached when Initialize has set _inventory; the
		/// message-router listeners are removed either way.
		/// </summary>
		public void Dispose()
		{
			if (_inventory != null)
			{
				_inventory.InventoryListeners -= OnInventoryItemsMessage;
				_inventory.InventoryClientDataReceived -= InventoryClientDataReceived;
				_inventory.PurchaseListeners -= OnPurchasedItemsMessage;
			}
			MessageRouter.RemoveListener<GachaDropMessage>(OnGachaDropMessageListerner);
			MessageRouter.RemoveListener<LevelUpMessage>(OnLevelUpMessageReceived);

		}

		/// <summary>
		/// Refreshes only the filters for the dropped item, without the level-up and feature checks
		/// of OnInventoryItemsMessage. Character pieces also notify the collection of a possible
		/// unlock.
		/// </summary>
		void OnGachaDropMessageListerner(GachaDropMessage obj)
		{
			PlayerItem item = _inventory.GetItemByItemId(obj.ItemId);
			if (item != null)
			{
				UpdateFilters(new List<PlayerItem>() { item });
				if (item.Type == EPlayerItemType.CharacterPiece)
					ServiceFactory.Instance.Resolve<CollectionFacade>().NotifyCharacterUnlocked(item.ItemId);
			}
		}

		#region UNLOCKERS
		/// <summary>
		/// Reads the cached unlock flag; an unexpected feature value logs an error and reports the
		/// feature as locked.
		/// </summary>
		public bool IsPlayerFeatureAvailable(PlayerFeatureType featureType)
		{
			switch (featureType)
			{
				case PlayerFeatureType.Alliance:
					return _playerFeature.Alliance;
				case PlayerFeatureType.CompetitivePlay:
					return _playerFeature.CompetitivePlay;
				case PlayerFeatureType.Bank:
					return _playerFeature.Bank;
				case PlayerFeatureType.Leaderboards:
					return _playerFeature.Leaderboards;
				case PlayerFeatureType.SoloStarCrate:
					return _playerFeature.SoloStarCrate;
				default:
					Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls("'{0}' is not a valid {1}!"), featureType,
						featureType.GetType().Name);
					return false;
			}
		}
		#endregion

		#region BUILDINGS

		/// <summary>
		/// Returns true if at least one acquire recipe for this building can be paid from current
		/// quantities. Recipes are matched by the hash of the building id. Example: a recipe
		/// needing 100 gold when the player holds 80 is skipped, and the next recipe is tried.
		/// </summary>
		public bool CheckAcquireBuildingAvailability(string buildingId)
		{
			int hasId = buildingId.GetHashCode();
			List<GIRecipeAcquireBuilding> recipes = _gameItems.GetGameItemsByType<GIRecipeAcquireBuilding>();
			for (int r = 0; r < recipes.Count; r++)
			{
				if (recipes[r].ApplicableToHash.Contains(hasId))
				{
					var valid = true;
					// Validate if player has ingredients
					for (int j = 0; j < recipes[r].Ingredients.Count; j++)
					{
						RecipeIngredient ingredient = recipes[r].Ingredients[j];
						// The break below stops at the first ingredient that cannot be paid, so
						// the remaining ingredients are not looked up.
						valid &= (GetItemQuantity(ingredient.ItemId) >= ingredient.Amount);

						if (!valid)
							break;
					}
					if (valid)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns whether a house with this player-item id exists and the request was sent. The
		/// callbacks report the server outcome later.
		/// </summary>
		public bool UpdatePlayerHousePosition(string playerItemHouseId, int coordX, int coordY, int coordZ, Action successCallback = null, Action failureCallback = null)
		{
			PlayerItemBuildingHouse playerItemHouse = _inventory.GetItemByPlayerItemId(playerItemHouseId) as PlayerItemBuildingHouse;

			if (playerItemHouse != null)
			{
				_inventory.UpdatePlayerHousePosition(playerItemHouseId, coordX, coordY, coordZ, successCallback, failureCallback);
			}
			return playerItemHouse != null;
		}

		/// <summary>
		/// The new metadata is written to the cached item before the server request, so local
		/// readers see it at once whatever the callbacks report.
		/// </summary>
		public bool UpdateItemMetadata(string playerItemId, string serializedData,
			Action updateItemMetadataCallbackSuccess = null, Action updateItemMetadataCallbackError = null)
		{
			PlayerItem playerItem = _inventory.GetItemByPlayerItemId(playerItemId);

			if (playerItem != null)
			{
				playerItem.ClientData = serializedData;
				_inventory.UpdateItemMetadata(playerItem.PlayerItemId, serializedData, updateItemMetadataCallbackSuccess, updateItemMetadataCallbackError);
			}
			return playerItem != null;
		}

		/// <summary>
		/// Pays for the first affordable recipe that applies to the building and starts the
		/// acquisition. Returns false without changing anything when no recipe can be paid.
		/// </summary>
		public bool AcquireBuilding(string buildingId, int coordX, int coordY, int coordZ)
		{
			var acquired = false;
			List<GIRecipeAcquireBuilding> recipes = _gameItems.GetGameItemsByType<GIRecipeAcquireBuilding>();

			int hasId = buildingId.GetHashCode();

			for (int r = 0; r < recipes.Count; r++)
			{
				GIRecipeAcquireBuilding recipe = recipes[r];
				if (recipe.ApplicableToHash.Contains(hasId) && recipe.Ingredients.All(ingredient => GetItemQuantity(ingredient.ItemId) >= ingredient.Amount))
				{
					// Consume items from inventory
					for (int i = 0; i < recipe.Ingredients.Count; i++)
					{
						RecipeIngredient item = recipe.Ingredients[i];
						// Quantities are deducted locally before the server request so the UI
						// reflects the cost immediately.
						_inventory.ConsumeItem(item.ItemId, item.Amount);
					}

					// Go to server and consume items
					_inventory.RequestAcquireBuilding(buildingId, recipe.Id, coordX, coordY, coordZ);
					MessageRouter.RaiseMessage(new RequestedAcquireBuilding(buildingId));
					// Inform UI's 
					OnInventoryItemsMessage(new InventoryItemsMessage()
					{
						Items = _inventory.GetItemsByItemId(recipe.Ingredients.Select(i => i.ItemId).ToList()),
					});

					acquired = true;
					break;
				}
			}

			return acquired;
		}

		/// <summary>
		/// A player who does not own the item counts as having 0 of it.
		/// </summary>
		public int GetItemQuantity(string itemId)
		{
			PlayerItem item = _inventory.GetItemByItemId(itemId);
			return item != null ? item.Quantity : 0;
		}

		/// <summary>
		/// Starts an upgrade only when none is in flight for this building, the item is a building,
		/// and a recipe for its current level can be paid. The building stays marked as upgrading
		/// until the request's callback runs.
		/// </summary>
		public bool UpgradeBuilding(string playerId)
		{
			if (IsBuildingBeingUpgraded(playerId))
				return false;

			PlayerItemBuilding playerItem = _inventory.GetItemByPlayerItemId(playerId) as PlayerItemBuilding;
			if (playerItem == null)
				return false;

			int itemIdHash = playerItem.ItemId.GetHashCode();
			List<GIRecipeUpgradeBuilding> recipes = _gameItems.GetGameItemsByType<GIRecipeUpgradeBuilding>();
			// Only a recipe whose StartingLevel equals the building's level applies. Example: a
			// level-2 building needs a recipe starting at level 2.
			GIRecipeUpgradeBuilding recipe = recipes.Find(item => item.StartingLevel == playerItem.Level && item.ApplicableToHash.Contains(itemIdHash));

			if (recipe == null || recipe.Ingredients.Exists(item => GetItemQuantity(item.ItemId) < item.Amount))
				return false;

			// Consume items from inventory
			for (int i = 0; i < recipe.Ingredients.Count; i++)
				_inventory.ConsumeItem(recipe.Ingredients[i].ItemId, recipe.Ingredients[i].Amount);

			// The building is marked before the request is sent, so a second call is rejected
			// while this one is pending.
			_buildingBeingUpgradedId.Add(playerId);
			_inventory.RequestUpgradeBuilding(playerItem.PlayerItemId, recipe.Id, delegate
			{
				_buildingBeingUpgradedId.Remove(playerId);
			});

			// Update UI (faking homebaseservice server response)
			var items = new List<string>(recipe.Ingredients.Count);

			for (int i = 0; i < recipe.Ingredients.Count; i++)
				items.Add(recipe.Ingredients[i].ItemId);

			OnInventoryItemsMessage(new InventoryItemsMessage()
			{
				Items = _inventory.GetItemsByItemId(items)
			});

			return true;
		}

		public bool IsBuildingBeingUpgraded(string buildingPlayerId)
		{
			return _buildingBeingUpgradedId.Contains(buildingPlayerId);
		}

		#endregion

		#region LEVEL
		/// <summary>
		/// Attempts a player level-up when the level is between 1 and MaxLevel (exclusive) and the
		/// XP for this level reaches the target. On success it deducts the ingredients and queues
		/// one LevelUpRequestQueueCommand. Returns whether a recipe was found, even if a command
		/// was already queued.
		/// </summary>
		public bool PlayerLevelUp(PlayerItem playerItemExp)
		{
			if (PlayerExperience.Level >= 1 && PlayerExperience.Level < PlayerExperience.MaxLevel)
			{
				var executed = false;

				// TargetLevelXp is 0 past the end of the experience curve, so this XP test then
				// passes for any non-negative XP, and only the MaxLevel bound above stops the
				// level-up.
				if (playerItemExp.Type == EPlayerItemType.Experience && PlayerExperience.CurrentLevelXp >= PlayerExperience.TargetLevelXp)
				{
					int progressionItemidHash = PlayerExperience.ProgressionItemId.GetHashCode();
					var recipes = _gameItems.GetGameItemsByType<GIRecipeUpgradePlayerLevel>();
					var recipe = recipes.Find(item => (item.IgnorePlayerLevelRequirement || item.RequiredPlayerLevel <= PlayerExperience.Level)
						&& item.Ingredients.All(ingredient => GetItemQuantity(ingredient.ItemId) >= ingredient.Amount && item.ApplicableToHash.Contains(progressionItemidHash)));

					if (recipe != null)
					{
						for (int i = 0; i < recipe.Ingredients.Count; i++)
						{
							RecipeIngredient ingredient = recipe.Ingredients[i];
							_inventory.ConsumeItem(ingredient.ItemId, ingredient.Amount);
						}

						QueueService queueService = ServiceFactory.Instance.Resolve<QueueService>();
						// At most one level-up command is kept in the queue, so repeated XP
						// updates cannot stack requests.
						if (!queueService.QueueContainsCommand<LevelUpRequestQueueCommand>())
						{
							queueService.Enqueue(new LevelUpRequestQueueCommand(recipe), true);
						}
					}

					executed = recipe != null;
				}

				return executed;
			}
			return false;
		}

		/// <summary>
		/// Sends the server request for the given level-up recipe.
		/// </summary>
		public void ExecuteLevelUp(GIRecipeUpgradePlayerLevel recipe)
		{
			_inventory.RequestUpgradePlayerLevel(recipe.Id);
		}

		#endregion

		#region CHARACTER UNLOCK
		/// <summary>
		/// Unlocks a character the player does not yet own, using the first recipe that applies to
		/// it and can be paid. Returns false if the character has no piece item, is already owned,
		/// or has no payable recipe.
		/// </summary>
		public bool UnlockCharater(CharacterDataInfo character)
		{
			string characterId = character.GameItem.Id;

			GICharacterPiece piecesItem = _gameItems.GetGameItemsByType<GICharacterPiece>()
				.Find(item => item.CharacterId.Equals(characterId));

			if (piecesItem == null)
			{
				Debug.LogWarning("Character pieces not found for character (" + characterId + ")");
				return false;
			}

			// An existing inventory item for the character id means it is already unlocked.
			if (_inventory.GetItemByItemId(characterId) != null)
				return false;

			bool canUnlock = false;

			List<GIRecipeUnlockCharacter> recipes = _gameItems.GetGameItemsByType<GIRecipeUnlockCharacter>();

			int charHash = characterId.GetHashCode();
			for (int r = 0; r < recipes.Count; r++)
			{
				if (recipes[r].ApplicableToHash.Contains(charHash) &&
					!(recipes[r].Ingredients.Exists(ingredient => GetItemQuantity(ingredient.ItemId ?? piecesItem.Id) < ingredient.Amount)))
				{
					_inventory.RequestUnlockCharacter(characterId, recipes[r].Id);
					// The unlock animation starts as soon as the request is sent, without waiting
					// for the server reply.
					PlayNewCharacterUnlockedAnimation(characterId);

					canUnlock = true;

					break;
				}
			}

			if (!canUnlock)
				Debug.LogWarning("There is not any unlock recipe for character id " + characterId);

			return canUnlock;
		}

		/// <summary>
		/// Prepares the prize orchestrator for this character and then switches the UI state that
		/// shows it.
		/// </summary>
		private void PlayNewCharacterUnlockedAnimation(string characterId)
		{
			ServiceFactory.Instance.Resolve<PrizeCharUnlockOrchestrator>().Initialize(characterId, "COLLECTION_STATS");
			UIManager.Instance.ChangeState("PRIZE_CHARACTER");
		}
		#endregion

		#region CHARACTER UPGRADE

		internal void UpgradeCharacterLevel(string characterId, string recipeId)
		{
			_inventory.RequestUpgradeCharacterLevel(characterId, recipeId);
		}

		internal void UpgradeCharacterEvolution(string characterId, string recipeId)
		{
			_inventory.RequestCharacterEvolution(characterId, recipeId);
		}

		internal void ConsumePotions(string characterId, string recipeId, List<GIPotion> potions, Action<bool> callback)
		{
			_inventory.RequestConsumePotions(characterId, recipeId, potions, callback);
		}

		/// <summary>
		/// Tutorial crates are assigned locally: the state is set, the cache is updated and
		/// AssignCrateMessage is raised, with no server call. Other crates are sent to the server
		/// along with the defenders' player-item ids.
		/// </summary>
		internal void RequestAssignCrate(CrateDataInfo playerCrate, PlayerItemBuildingBank playerBank, List<LocalTownRaidCharAttribs> defenders)
		{
			if (playerCrate.PlayerItemCrate.IsTutorialItem)
			{
				playerCrate.PlayerItemCrate.State = ECrateState.Assigned;
				_inventory.CacheUpdate(new List<PlayerItem> { playerCrate.PlayerItemCrate }, null, true);
				MessageRouter.RaiseMessage(new AssignCrateMessage { Assigned = true, CratePlayerItem = playerCrate.PlayerItemCrate, BankPlayerItem = playerBank });
			}
			else
			{
				_inventory.RequestAssignCrate(playerCrate.PlayerItemId, playerBank.PlayerItemId, defenders.Select(i => i.PlayerItemId).ToList());
			}
		}

		internal void RequestDiscardCrate(string playerCrateId)
		{
			_inventory.RequestDiscardCrate(playerCrateId);
		}

		/// <summary>
		/// On success the drops are sent through OpenCrateResponse; errors go straight to the
		/// caller's error callback.
		/// </summary>
		internal void RequestOpenCrate(PlayerItemBuildingBank bank, PlayerItemCrate crate, string recipeId, Action onSuccessCallback, Action onErrorCallback)
		{
			_inventory.RequestOpenCrate(crate.PlayerItemId, recipeId, drops => OpenCrateResponse(drops, bank, crate, onSuccessCallback), onErrorCallback);
		}

		internal void RequestInstantOpenCrate(PlayerItemBuildingBank bank, PlayerItemCrate crate, string recipeId, Action onSuccessCallback, Action onErrorCallback)
		{
			_inventory.RequestInstantOpenCrate(crate.PlayerItemId, recipeId, drops => OpenCrateResponse(drops, bank, crate, onSuccessCallback), onErrorCallback);
		}

		/// <summary>
		/// Announces the drops first, then reports the crate as no longer assigned to the bank, and
		/// only then runs the caller's callback.
		/// </summary>
		private void OpenCrateResponse(List<GIItemDropEntity> drops, PlayerItemBuildingBank bank, PlayerItemCrate crate, Action onSuccessCallback)
		{
			MessageRouter.RaiseMessage(new RewardDropMessage(crate.PlayerItemId, drops));
			MessageRouter.RaiseMessage(new AssignCrateMessage { Assigned = false, CratePlayerItem = crate, BankPlayerItem = bank });
			onSuccessCallback?.Invoke();
		}
		#endregion

		#region PLAYERITEM STUFF
		public void RefreshItemByUniqueId(string uniqueId, Action<List<PlayerItem>> callback = null)
		{
			_inventory.RefreshItemByUniqueId(new List<string> { uniqueId }, callback);
		}

		/// <summary>
		/// Checks ownership by the region's game-item id.
		/// </summary>
		public bool HasRegionPlayerItem(string regionId)
		{
			return !(GetItem(regionId) == null);
		}

		internal void UpgradeCharacterQuality(string characterId, string recipeId)
		{
			_inventory.RequestUpgradeCharacterQuality(characterId, recipeId);
		}

		public List<PlayerItem> GetItems(IEnumerable<string> items)
		{
			return _inventory.GetItemsByItemId(items);
		}

		public PlayerItem GetItem(string gameItemId)
		{
			return _inventory.GetItemByItemId(gameItemId);
		}

		public PlayerItem GetItemByPlayerItemId(string playerItemId)
		{
			return _inventory.GetItemByPlayerItemId(playerItemId);
		}

		public T GetItemByPlayerItemId<T>(string playerItemId) where T : PlayerItem
		{
			return _inventory.GetItemByPlayerItemId(playerItemId) as T;
		}

		public PlayerItem GetFirstOrDefaultItemByType(EPlayerItemType type)
		{
			return GetItemsByType(type).FirstOrDefault();
		}

		public T GetFirstOrDefaultItemByType<T>(EPlayerItemType type) where T : PlayerItem
		{
			return GetItemsByType(type).FirstOrDefault() as T;
		}

		public List<PlayerItem> GetItemsByType(EPlayerItemType type)
		{
			return _inventory.GetItemsByType(type);
		}

		public List<T> GetItemsByType<T>(EPlayerItemType type) where T : PlayerItem
		{
			List<T> list = new List<T>();

			GetItemsByType(type, list);

			return list;
		}

		/// <summary>
		/// Appends matching items to the caller's list without clearing it first; items that are
		/// not of type T are skipped.
		/// </summary>
		public void GetItemsByType<T>(EPlayerItemType type, IList<T> list) where T : PlayerItem
		{
			var items = GetItemsByType(type);

			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i] as T;

				if (item != null)
					list.Add(item);
			}
		}

		/// <summary>
		/// Returns only the first removed item of the type, or null when there is none.
		/// </summary>
		public PlayerItem GetRemovedItemsByType(EPlayerItemType type)
		{
			return _inventory.GetRemovedItemsByType(type).FirstOrDefault();
		}

		public void RefreshRemovePlayerItemList(PlayerItem removedAlliance)
		{
			_inventory.RefreshRemovePlayerItemList(removedAlliance);
		}

		#endregion

		#region EVENTS HANDLERS_INVENTORY
		/// <summary>
		/// Central handler for inventory updates. The filters are updated first so that
		/// PlayerLevelUp, reached through CheckAutoClaimedItems, reads current experience.
		/// CheckCharacterLevelUp may remove characters from obj.Items before the message is raised,
		/// so listeners do not receive characters whose level-up has just been triggered.
		/// </summary>
		private void OnInventoryItemsMessage(InventoryItemsMessage obj)
		{
			UpdateFilters(obj.Items);
			CheckAutoClaimedItems(obj.Items);
			CheckCharacterLevelUp(obj.Items);

			UpdatePlayerFeatures(obj);

			MessageRouter.RaiseMessage(obj);
		}

		/// <summary>
		/// Compares each item type in the update with the five unlocker types, and stops early once
		/// every feature is unlocked.
		/// </summary>
		void UpdatePlayerFeatures(InventoryItemsMessage msg)
		{
			for (int i = 0, count = msg.Items.Count; i < count; i++)
			{
				if (_playerFeature.AreAllFeaturesEnabled)
					return;

				var inventoryType = msg.Items[i].Type;

				EvaluateNewFeature(EPlayerItemType.SoloStarCrateUnlocker, inventoryType, ref _playerFeature.SoloStarCrate);
				EvaluateNewFeature(EPlayerItemType.AllianceUnlocker, inventoryType, ref _playerFeature.Alliance);
				EvaluateNewFeature(EPlayerItemType.BankUnlocker, inventoryType, ref _playerFeature.Bank);
				EvaluateNewFeature(EPlayerItemType.CompetitivePlayUnlocker, inventoryType, ref _playerFeature.CompetitivePlay);
				EvaluateNewFeature(EPlayerItemType.LeaderboardUnlocker, inventoryType, ref _playerFeature.Leaderboards);
			}
		}

		/// <summary>
		/// Sets the flag only on a match and raises FeatureUnlockedMessage only on the change from
		/// locked to unlocked, so each feature is announced at most once per facade.
		/// </summary>
		void EvaluateNewFeature(EPlayerItemType featureType, EPlayerItemType itemType, ref bool source)
		{
			if (source)
				return;

			source = (featureType == itemType);

			if (source)
				MessageRouter.RaiseMessage(new FeatureUnlockedMessage() { Feature = featureType });
		}

		/// <summary>
		/// Only buildings and characters produce a follow-up message; other purchased item types
		/// are ignored.
		/// </summary>
		private void OnPurchasedItemsMessage(PurchasedItemMessage obj)
		{
			switch (obj.NewItem.Type)
			{
				case EPlayerItemType.Building:
					{
						MessageRouter.RaiseMessage(new NewBuildingMessage(obj));
						break;
					}
				case EPlayerItemType.Character:
					{
						MessageRouter.RaiseMessage(new NewCharacterUnlockedMessage(obj));
						break;
					}
			}
		}

		/// <summary>
		/// Each building gained with the level-up raises its own message. Each new region queues an
		/// unlock command with the region config looked up by the item id.
		/// </summary>
		void OnLevelUpMessageReceived(LevelUpMessage obj)
		{
			for (int i = 0; i < obj.NewBuildings.Count; i++)
			{
				MessageRouter.RaiseMessage(new NewBuildingMessage() { NewItem = obj.NewBuildings[i] });
			}
			for (int i = 0; i < obj.NewRegions.Count; i++)
			{
				PlayerItem regionItem = obj.NewRegions[i];
				RegionConfig regionCfg = _regionSetup.GetRegion(regionItem.ItemId);

				ServiceFactory.Instance.Resolve<QueueService>().Enqueue(new RegionUnlockQueueCommand(regionCfg, regionItem), true);
			}
		}

		/// <summary>
		/// Experience items in an update trigger an automatic player level-up attempt.
		/// </summary>
		private void CheckAutoClaimedItems(List<PlayerItem> items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i];
				var inventoryType = item.Type;
				switch (inventoryType)
				{
					case EPlayerItemType.Experience:
						PlayerLevelUp(item);
						break;
				}
			}
		}

		void InventoryClientDataReceived(InventoryClientData obj)
		{
			MessageRouter.RaiseMessage(obj);
		}

		/// <summary>
		/// All three filters read the same list; each ignores items that do not concern it.
		/// </summary>
		void UpdateFilters(List<PlayerItem> list)
		{
			Currency.Update(list);
			Token.Update(list);
			PlayerExperience.Update(list);
		}

		/// <summary>
		/// For each character whose XP reaches the requirement of its current level, removes it
		/// from the list and requests the level upgrade once. Example: with a curve of 100, 200,
		/// 300, 400, a level-2 character with 310 XP meets 300 and is upgraded. When it later
		/// reports level 3 with 10 XP, which is under 400, it is cleared from the pending list.
		/// </summary>
		void CheckCharacterLevelUp(IList<PlayerItem> list)
		{
			var modelServices = ServiceFactory.Instance.Resolve<GameItemFacade>();

			for (var i = 0; i < list.Count; i++)
			{
				PlayerItemCharacter playerItem = list[i] as PlayerItemCharacter;

				if (playerItem != null)
				{
					GICharacter gameItem = modelServices
						.GetGameItemById(playerItem.ItemId, GameItemType.Character) as GICharacter;

					if (gameItem != null)
					{
						GIExperience experience = modelServices
							.GetGameItemById(gameItem.ExperienceCurveReference, GameItemType.Experience) as GIExperience;

						if (experience != null && playerItem.Level < experience.ExperiencePerLevel.Count)
						{
							// ExperiencePerLevel is indexed by the character's current level, so a
							// character at or beyond the end of the curve is skipped above.
							int requiredXP = experience.ExperiencePerLevel[playerItem.Level];
							if (playerItem.CurrentLevelExperience >= requiredXP)
							{
								// Stepping the index back after RemoveAt keeps the loop on the
								// item that moved into this slot.
								list.RemoveAt(i);
								i--;

								if (!_charactersPendingLevelUp.Contains(playerItem.ItemId))
								{
									_charactersPendingLevelUp.Add(playerItem.ItemId);

									// The first upgrade recipe that applies to the character's
									// hash is used; with none, nothing is sent, but the character
									// stays pending.
									GIRecipeUpgradeCharacterLevel recipe = modelServices.GetGameItemsByType<GIRecipeUpgradeCharacterLevel>()
										.Find(item => item.ApplicableToHash.Contains(gameItem.HashId));

									if (recipe != null)
										UpgradeCharacterLevel(playerItem.ItemId, recipe.Id);
								}
							}
							else if (_charactersPendingLevelUp.Contains(playerItem.ItemId))
								_charactersPendingLevelUp.Remove(playerItem.ItemId);
						}

					}
				}
			}
		}

		#endregion

		public Dictionary<string, GIModel> GetGameItemOverrides()
		{
			return _inventory.GetGameItemOverrides();
		}

		/// <summary>
		/// The ids of the actions available to the player: those drawn for its characters, which the inventory holds as
		/// the actions' game item overrides.
		/// </summary>
		public List<string> GetAvailableActions()
		{
			return _inventory.GetGameItemOverrides().Where(o => o.Value is GIAction).Select(o => o.Key).ToList();
		}
	}
}
