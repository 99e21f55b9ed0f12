/*
 * Serves an in-memory player inventory built from two scriptable-object assets instead of a remote
 * source, and answers inventory queries and a few building requests against that list. Initialize
 * loads the assets, resolves the game-item service and flattens the setup data through ObjFactory
 * into one shared list of player items. Most methods read or change that same list, then report
 * results through InventoryListeners as an InventoryItemsMessage. Initialize has to run before the
 * other methods, since they use the list, the assets and the game-item service it sets up. Many
 * request methods only log an error or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.Setup;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Util;
using Frictionless;
using Pepe.Client.Services.Common.Model.Response;
using UnityEngine;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class PlayerInventoryMocking : IPlayerInventory
    {
        /// <summary>
        /// Setup asset whose item and building lists seed the inventory; RequestInventory rebuilds
        /// the list from it if the list is null.
        /// </summary>
        private InventorySetup _dataSource;
        /// <summary>
        /// Character asset whose entries, matched by ItemId, are used in place of the plain
        /// character entries in the setup data.
        /// </summary>
        private PlayerFakeCharactersCollection _charactersMocking;
        /// <summary>
        /// The live inventory that all queries and requests read and change; GetAllItems hands out
        /// this same list object.
        /// </summary>
        private List<PlayerItem> _playerItemsList;
        /// <summary>
        /// Looks up recipes and item definitions when buildings are acquired or upgraded.
        /// </summary>
        private IGameItemService _gameItem;

        public PlayerInventoryMocking(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            // The characters asset must be loaded before ObjFactory runs below, because the
            // character case searches it.
            _dataSource = Resources.Load<InventorySetup>("data/InventorySetupScriptableObject");
            _charactersMocking = Resources.Load<PlayerFakeCharactersCollection>("data/FakeCharactersCollection");
            _gameItem = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>();

            // ObjFactory returns PlayerModel entries, so OfType keeps only those that are
            // PlayerItem and drops the rest.
            _playerItemsList = ObjFactory(_dataSource).OfType<PlayerItem>().ToList();
        }

        /// <summary>
        /// Flattens the setup into one list: characters are taken from the character asset when an
        /// entry with the same ItemId exists there, otherwise copied into a new
        /// PlayerItemCharacter; every other item type is added as is, and buildings are appended
        /// after all items.
        /// </summary>
        private List<PlayerModel> ObjFactory(InventorySetup pInventorySetup)
        {
            var temporaryCollection = new List<PlayerModel>();
            
            foreach (var item in pInventorySetup.PlayerItems)
            {
                var itemType = item.Type;

                switch (itemType)
                {
                    case EPlayerItemType.Character:
                    {
                        var charToAdd = _charactersMocking.PlayerItems.Find(i => i.ItemId == item.ItemId);
                        if (charToAdd != null)
                        {
                            temporaryCollection.Add(charToAdd);    
                        }
                        else
                        {
                            // Only the id, quantity and client data are carried over; other fields
                            // of the setup entry are not copied.
                            temporaryCollection.Add(new PlayerItemCharacter()
                            {
                                PlayerItemId = item.PlayerItemId,
                                ItemId = item.ItemId,
                                Quantity = item.Quantity,
                                ClientData = item.ClientData,
                            });
                        }
                        
                        continue;
                    }
                    default:
                        temporaryCollection.Add(item);
                        continue;
                }
            }

            // Cast lets the building list join the PlayerModel list; buildings therefore come
            // after every regular item in the result.
            temporaryCollection.AddRange(pInventorySetup.PlayerItemBuildings.Cast<PlayerModel>());
            
            return temporaryCollection;
        }

        /// <summary>
        /// Rebuilds the list from the setup data only when it is null, then sends the whole
        /// inventory to the listeners.
        /// </summary>
        public void RequestInventory()
        {
            if (_playerItemsList == null)
            {
                _playerItemsList = ObjFactory(_dataSource).OfType<PlayerItem>().ToList();
            }
            
            InventoryListeners.Invoke(new InventoryItemsMessage()
                {
                    Items = _playerItemsList
                }
            );
        }

        /// <summary>
        /// When the list is missing, RequestInventory builds it and notifies listeners before
        /// filtering, so a type query can trigger a full inventory message.
        /// </summary>
        public override List<PlayerItem> GetItemsByType(EPlayerItemType type)
        {
            if (_playerItemsList != null)
            {
                return _playerItemsList.Where(item => item.Type == type).ToList();
            }
            
            RequestInventory();
            
            return _playerItemsList != null ? _playerItemsList.Where(item => item.Type == type).ToList(): new List<PlayerItem>();
        }

        /// <summary>
        /// Matches by ItemId and returns every entry whose ItemId is in the request, including
        /// several entries that share one ItemId; no message is sent when nothing matches.
        /// </summary>
        public override void RefreshInventoryItems(IEnumerable<string> items, Action<List<PlayerItem>> callback = null)
        {
            var itemsToReturn = _playerItemsList.FindAll(item => items.Contains(item.ItemId));
            
            if (itemsToReturn.Count > 0)
            {
                var response = new InventoryItemsMessage()
                {
                    Items = itemsToReturn,
                };
                
                InventoryListeners.Invoke(response);
            }
        }

        /// <summary>
        /// Unlike RefreshInventoryItems, this takes only the first entry for each requested ItemId,
        /// in request order, so a requested id that repeats adds the same entry twice.
        /// </summary>
        public override void RefreshInventoryByItemId(List<string> items, Action<List<PlayerItem>> callback = null)
        {
            var response = new InventoryItemsMessage();
            
            foreach (var item in items)
            {
                var pItem = _playerItemsList.Find(i => i.ItemId == item);
                
                if (pItem != null)
                {
                    response.Items.Add(pItem);    
                }
            }
            
            if (response.Items.Count > 0)
            {
                InventoryListeners.Invoke(response);
            }
        }

        /// <summary>
        /// Replaces the client data of the entry with that PlayerItemId; an unknown id leaves
        /// everything unchanged and raises no event.
        /// </summary>
        public override void UpdateItemMetadata(string playerItemId, string data)
        {
            var foundItem = _playerItemsList.Find(item => item.PlayerItemId == playerItemId);
            
            if (foundItem == null)
            {
                return;
            }
            
            foundItem.ClientData = data;
            
            if (InventoryClientDataReceived != null)
            {
                // The event carries a new InventoryClientData with none of the updated data set in
                // this code.
                InventoryClientDataReceived.Invoke(new InventoryClientData());
            }
        }

        public override PlayerItem GetItemByPlayerItemId(string item)
        {
            return _playerItemsList.Find(i => i.PlayerItemId == item);
        }

        /// <summary>
        /// Adds a level-1 building when the recipe exists, lists itemId in ApplicableTo and is an
        /// acquire-building recipe; a valid recipe of another kind still sends an empty message.
        /// </summary>
        public override void RequestAcquireBuilding(string itemId, string recipeId)
        {
            var giRecipe = _gameItem.GetGameItemById<GIRecipe>(recipeId, GameItemType.Unknown);

            if (giRecipe == null || !giRecipe.ApplicableTo.Contains(itemId))
            {
                return;
            }

            var inventoryItemsMessage = new InventoryItemsMessage()
                {
                    Items = new List<PlayerItem>()
                };

            if (giRecipe is GIRecipeAcquireBuilding)
            {
                var giItemType = _gameItem.GetGameItemById<GIModel>(itemId, GameItemType.Unknown).Type;

                // Only two types are mapped explicitly; for example, an item of type BuildingBank
                // becomes Bank, BuildingHouse becomes House, and any other type, even a
                // non-building one, becomes Fortress.
                var buildingSubtype = giItemType == GameItemType.BuildingBank
                    ? EBuildingSubtype.Bank
                    : giItemType == GameItemType.BuildingHouse ? EBuildingSubtype.House : EBuildingSubtype.Fortress;

                var newItem = new PlayerItemBuilding()
                {
                    ItemId = itemId,
                    PlayerItemId = ((DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) * 1).ToString(),
                    Quantity = 1,
                    Level = 1,
                    SubType = buildingSubtype,
                    Type = EPlayerItemType.Building,
                };

                _playerItemsList.Add(newItem);

                inventoryItemsMessage.Items.Add(newItem);
            }

            if (InventoryListeners != null)
            {
                InventoryListeners(inventoryItemsMessage);
            }
        }

        public override void RequestUnlockCharacter(string itemId, string recipeId)
        {
            DebugLog.Error("RequestUnlockCharacter not implemented.", ELogCategory.Inventory, null);
        }

        public override void RequestUpgradeCharacterLevel(string itemId, string recipeId)
        {
            DebugLog.Error("RequestUpgradeCharacterLevel not implemented.", ELogCategory.Inventory, null);
        }

        public override void RequestUpgradeCharacterQuality(string itemId, string recipeId)
        {
            DebugLog.Error("RequestUpgradeCharacterQuality not implemented.", ELogCategory.Inventory, null);
        }

        /// <summary>
        /// Sets defenders only when the id names an entry that is a PlayerItemBuildingBank; the
        /// given list object is stored as is and no message is sent.
        /// </summary>
        public override void UpdateBankDefenders(string bankPlayerItemId, List<string> defenders, Action successCallback = null)
        {
            var bankItem = _playerItemsList.Find(i => i.PlayerItemId == bankPlayerItemId) as PlayerItemBuildingBank;

            if (bankItem != null)
            {
                bankItem.Defenders = defenders;
            }
        }

        public override void RequestCharacterMissions(string characterId)
        {
        }

        /// <summary>
        /// The message wraps the live list, so changes made through Items change the inventory
        /// itself.
        /// </summary>
        public override InventoryItemsMessage GetAllItems()
        {
            var response = new InventoryItemsMessage()
                           {
                                Items = _playerItemsList
                           };

            return response;
        }

        public override List<PlayerItem> CacheUpdate(ParsedServiceResponse response)
        {
            return null;
        }

        public override List<PlayerItem> CacheUpdate(List<PlayerItem> rcvdItems, ICollection<string> removedItems)
        {
            return new List<PlayerItem>();
        }

        public override void CacheUpdateCallback(ParsedServiceResponse obj)
        {
        }

        public override void CleanUp()
        {
        }

        public override void RequestUpgradePlayerLevel(string recipeId)
        {
            DebugLog.Error("RequestUpgradePlayerLevel not implemented.", ELogCategory.Inventory, null);
        }
        
        /// <summary>
        /// Raises the building's level when the recipe is an upgrade recipe whose StartingLevel
        /// equals the current level; for example, a level 2 building with a recipe from 2 to 3
        /// becomes level 3, while a level 1 building with that recipe is left as is and no message
        /// is sent.
        /// </summary>
        public override void RequestUpgradeBuilding(string playerItemId, string recipeId)
        {
            var itemToUpgrade = GetItemByPlayerItemId(playerItemId);
            
            if (itemToUpgrade == null)
            {
                return;
            }
            
            var giRecipe = _gameItem.GetGameItemById<GIRecipe>(recipeId, GameItemType.Unknown);

            if (giRecipe == null || !giRecipe.ApplicableTo.Contains(itemToUpgrade.ItemId))
            {
                return;
            }

            var inventoryItemsMessage = new InventoryItemsMessage()
            {
                Items = new List<PlayerItem>()
            };

            // A valid recipe of another kind skips this block and the listeners receive an empty
            // message.
            if (giRecipe is GIRecipeUpgradeBuilding)
            {
                var recipe = giRecipe as GIRecipeUpgradeBuilding;
                var playerItemBuilding = itemToUpgrade as PlayerItemBuilding;

                if (playerItemBuilding == null)
                {
                    return;
                }

                if (recipe.StartingLevel != playerItemBuilding.Level)
                {
                    return;
                }

                ((PlayerItemBuilding)itemToUpgrade).Level = recipe.TargetLevel;

                inventoryItemsMessage.Items.Add(itemToUpgrade);
            }

            if (InventoryListeners != null)
            {
                InventoryListeners(inventoryItemsMessage);
            }
        }

        public override void RequestTutorialStepStart(PlayerItemTutorialStep step)
        {
            DebugLog.Error("PlayerInvemtoryMocking::RequestTutorialStepStart not implemented.", ELogCategory.Inventory, null);
        }

        public override void RequestCharacterEvolution(string characterId, string recipeId)
        {
            DebugLog.Error("RequestCharacterEvolution not implemented.", ELogCategory.Inventory, null);
        }

        /// <summary>
        /// For an unknown ItemId the refresh call finds nothing and sends nothing, and the returned
        /// zero-quantity item is not added to the inventory.
        /// </summary>
        public override PlayerItem GetItemByItemId(string item)
        {
            var result = _playerItemsList.Find(e => e.ItemId == item);
                            
            if (result == null)
            {
                RefreshInventoryByItemId(new List<string> { item });
                result = new PlayerItem()
                {
                    ItemId = item,
                    Quantity = 0,
                };
            }

            return result;
        }

        /// <summary>
        /// Returns every entry for each known ItemId, and one zero-quantity item, not stored, for
        /// each unknown one, so the result can be longer than the request.
        /// </summary>
        public override List<PlayerItem> GetItemsByItemId(IEnumerable<string> items)
        {
            var response = new List<PlayerItem>();

            foreach (var item in items)
            {
                if (_playerItemsList.Exists(e => e.ItemId == item))
                {
                    response.AddRange(_playerItemsList.FindAll(e => e.ItemId == item));
                }
                else
                {
                    RefreshInventoryByItemId(new List<string> { item });
                    var dummyItem = new PlayerItem()
                    {
                        ItemId = item,
                        Quantity = 0,
                    };

                    response.Add(dummyItem);
                }
            }

            return response;
        }

        /// <summary>
        /// Only computes what would remain, clamped at zero, without changing the stored quantity:
        /// with 5 in stock, consuming 3 returns 2 and consuming 7 returns 0; an unknown ItemId
        /// returns 0.
        /// </summary>
        public override int ConsumeItem(string item, int quantity)
        {
            PlayerItem result = _playerItemsList.Find(e => e.ItemId == item);
                            
            return result != null ? Mathf.Max(0, result.Quantity - quantity) : 0;
            
        }

        public override void RequestConsumePotions(string characterId, string recipeId, IEnumerable<GIPotion> potions)
        {
            DebugLog.Error("RequestConsumePotion not implemented.", ELogCategory.Inventory, null);
        }

        public override void RequestAssignCrate(string playerCrateId, string playerBankId, List<string> toList)
        {
        }

        public override void RequestDiscardCrate(string playerCrateId)
        {
        }

        public override void RequestOpenCrate(string bankItemId, string playerCrateId, string recipeId)
        {
        }
        
        public override void RequestInstantOpenCrate(string bankItemId, string playerCrateId, string recipeId)
        {
        }

        public override void RequestTutorialStepComplete(PlayerItemTutorialStep step, int index)
        {
        }
    }
}
