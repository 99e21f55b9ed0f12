using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform
{
    /// <summary>
    /// Manage player inventory
    /// </summary>
    public abstract class IPlayerInventory : IClientSubService
    {
        /// <summary>
        /// Subclasses supply the concrete inventory behaviour; this base only holds listener
        /// delegates and the overrides event.
        /// </summary>
        protected IPlayerInventory(ClientServices pParent) : base(pParent)
        {
        }
        
        /// <summary>
        /// Listeners for window updates when new stuff is received
        /// </summary>
        public Action<InventoryItemsMessage> InventoryListeners { get; set; }

        /// <summary>
        /// Listeners for purchased items
        /// </summary>
        public Action<PurchasedItemMessage> PurchaseListeners { get; set; }
        
        public Action<InventoryClientData> InventoryClientDataReceived { get; set; }

        public Action InventoryItemPurchase { get; set; }
        

        /// <summary>
        /// Refreshes items by their unique ids; the callback is optional and may be null.
        /// </summary>
        public abstract void RefreshItemByUniqueId(List<string> items, Action<List<PlayerItem>> callback = null);

        public abstract void RefreshCrateSlots();

        /// <summary>
        /// Request to building process by building type
        /// </summary>
        /// <param name="itemId">building item id</param>
        /// <param name="recipeId">recipeId</param>
        /// <param name="coordX">x coord where building will be spawned </param>
        /// <param name="coordY">y coord where building will be spawned </param>
        /// <param name="coordZ">z coord where building will be spawned </param>
        public abstract void RequestAcquireBuilding(string itemId, string recipeId, int coordX, int coordY, int coordZ);

        /// <summary>
        /// Request to upgrade a building
        /// </summary>
        public abstract void RequestUpgradeBuilding(string playerItemId, string recipeId, Action inventoryFacadeResponse);

        /// <summary>
        /// Returns player item by item id.
        /// </summary>
        public abstract PlayerItem GetItemByItemId(string item);
        
        /// <summary>
        /// Returns player item by player item id.
        /// </summary>
        public abstract PlayerItem GetItemByPlayerItemId(string item);
        
        /// <summary>
        /// Returns list of player items by item id.
        /// </summary>
        public abstract List<PlayerItem> GetItemsByItemId(IEnumerable<string> items);

        
        /// <summary>
        /// Returns list of player items by type.
        /// </summary>
        public abstract List<PlayerItem> GetItemsByType(EPlayerItemType type);

        /// <summary>
        /// Looks up a store product already held in the cache by its tag.
        /// </summary>
        public abstract StoreProduct GetCachedStoreProduct(string tag);

        /// <summary>
        /// Updates the position of the house in the world.
        /// </summary>
        public abstract void UpdatePlayerHousePosition(string housePlayerItemId, int coordX, int coordY, int coordZ, Action successCallback = null, Action failureCallback = null);

        /// <summary>
        /// Sets the metadata string on a player item; both result callbacks are optional.
        /// </summary>
        public abstract void UpdateItemMetadata(string playerItemId, string data, Action updateItemMetadataCallbackSuccess = null, Action updateItemMetadataCallbackError = null);

        /// <summary>
        /// Consume item
        /// </summary>
        public abstract int ConsumeItem(string item, int quantity);

        /// <summary>
        /// Request on consume potions
        /// </summary>
        public abstract void RequestConsumePotions(string characterId, string recipeId,
            List<GIPotion> giPotions, Action<bool> callback);

        /// <summary>
        /// Request assignment of crate to crate slot
        /// </summary>
        public abstract void RequestAssignCrate(string playerCrateId, string playerBankId, List<string> defenderIdsList);

        /// <summary>
        /// Request discarding of crate from crate slot.
        /// </summary>
        public abstract void RequestDiscardCrate(string playerCrateId);

        /// <summary>
        /// Request to apply the recipe to open the crate.
        /// </summary>
        public abstract void RequestOpenCrate(string playerCrateId, string recipeId, 
            Action<List<GIItemDropEntity>> onSuccessCallback, Action onErrorCallback);

        /// <summary>
        /// Request to apply the recipe to open instantly the crate.
        /// </summary>
        public abstract void RequestInstantOpenCrate(string playerCrateId, string recipeId, 
            Action<List<GIItemDropEntity>> onSuccessCallback, Action onErrorCallback);
        
        /// <summary>
        /// Request to apply the recipe to unlock the character.
        /// </summary>
        public abstract void RequestUnlockCharacter(string characterId,string recipeId);
        
        /// <summary>
        /// Request to upgrade player level.
        /// </summary>
        public abstract void RequestUpgradePlayerLevel(string recipeId);
        
        /// <summary>
        /// Request to upgrade character level.
        /// </summary>
        public abstract void RequestUpgradeCharacterLevel(string characterId, string recipeId);
        
        /// <summary>
        /// Request to upgrade character quality.
        /// </summary>
        public abstract void RequestUpgradeCharacterQuality(string characterId, string recipeId);

        /// <summary>
        /// Request to upgrade character evolution.
        /// </summary>
        public abstract void RequestCharacterEvolution(string characterId, string recipeId);
        
        /// <summary>
        /// Requests the tasks for the given character.
        /// </summary>
        public abstract void RequestCharacterTasks(string characterId);

        /// <summary>
        /// Refreshes live-ops events, then invokes the callback.
        /// </summary>
        public abstract void RequestLiveOpsEventsUpdate(Action callback);

        public event Action<string> OnGameItemOverridesUpdatedForCharacter;
        
        public abstract Dictionary<string, GIModel> GetGameItemOverrides();

        /// <summary>
        /// Return all items
        /// </summary>
        public abstract InventoryItemsMessage GetAllItems();

        /// <summary>
        /// Update inventory list
        /// </summary>
        public abstract List<PlayerItem> CacheUpdate(ParsedServiceResponse response, bool sendMessage = true);

        /// <summary>
        /// Update inventory list by received and removed items
        /// </summary>
        public abstract List<PlayerItem> CacheUpdate(List<PlayerItem> rcvdItems, List<string> removedItemIds, bool sendMessage = true);

        /// <summary>
        /// Shaped as an Action&lt;ParsedServiceResponse&gt; so it can be handed straight to
        /// requests as a cache-update hook, as the inbox claim does.
        /// </summary>
        public abstract void CacheUpdateCallback(ParsedServiceResponse obj);
        
        /// <summary>
        /// Returns list of player items by Removed list.
        /// </summary>
        public abstract List<PlayerItem> GetRemovedItemsByType(EPlayerItemType type);

        /// <summary>
        /// Deletes Item from Removed items that were waiting to be sorted
        /// </summary>
        public abstract void RefreshRemovePlayerItemList(PlayerItem removedAlliance);

        /// <summary>
        /// Update player crate list
        /// </summary>
        public abstract void UpdateCrates(Action<List<PlayerItem>> callback);
        
        /// <summary>
        /// Returns true if the item type exists in inventory.
        /// </summary>
        public abstract bool HasType(EPlayerItemType type);
        
        /// <summary>
        /// Lets subclasses raise the overrides event, since a C# event can only be invoked by the
        /// class that declares it; nothing happens when there are no subscribers.
        /// </summary>
        protected void DispatchGameItemOverridesUpdatedForCharacter(string characterId)
        {
            OnGameItemOverridesUpdatedForCharacter?.Invoke(characterId);
        }

        /// <summary>
        /// Refreshes trophy items and passes the resulting player items to the callback.
        /// </summary>
        public abstract void UpdateTrophies(Action<List<PlayerItem>> callback);
        
        /// <summary>
        /// Clean inventory
        /// </summary>
        public abstract void CleanUp();
    }
}
