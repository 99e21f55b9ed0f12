/*
 * Keeps the shop's selected store and region and announces both through MessageRouter. The store
 * list is built once from the inventory's Store-type items and wrapped in an
 * UpToDatePlayerItemTypeList, with UpdateStoreContext passed as its callback; every assignment to
 * CurrentStore raises a StoreContextUpdate. Selecting a region rebuilds the public Buildings list
 * from the house buildings linked to that region, then raises a RegionSelectedMessage. The
 * analytics helpers add the cached player id, store version and current store details to each
 * event.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink.Session;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Frictionless;
using UnityEngine;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;


namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class ShopFacade
    {
        private string                     _playerId;
        private string                     _storeVersion;
        private GameItemFacade             _gameItemFacade;
        private BuildingFacade             _buildings;
        private string                     _currentRegion;
        private PlayerItemStore            _currentStore;
        private readonly UpToDatePlayerItemTypeList<PlayerItemStore> _stores;

        /// <summary>
        /// Store-type items that are not PlayerItemStore instances are dropped by the as-cast and
        /// null check, so _stores holds only typed stores.
        /// </summary>
        public ShopFacade()
        {
            Buildings = new List<BuildingDataInfo>();

            List<PlayerItem> allStores = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.Store);
            List<PlayerItemStore> filteredStores = new List<PlayerItemStore>();

            for (int i = 0; i < allStores.Count; i++)
            {
                PlayerItemStore itemStore = allStores[i] as PlayerItemStore;
                if (itemStore != null)
                {
                    filteredStores.Add(itemStore);
                }
            }

            _stores = new UpToDatePlayerItemTypeList<PlayerItemStore>(filteredStores, UpdateStoreContext, true);
        }

        /// <summary>
        /// Each region selection clears and refills this same list instance, so a caller holding it
        /// sees the new contents; it stays empty until SelectShopBuildingsRegion is first called.
        /// </summary>
        public List<BuildingDataInfo> Buildings { get; private set; }

        public PlayerItemStore CurrentStore
        {
            get => _currentStore;
            // Every assignment raises the update message, even when the value is null or
            // unchanged.
            private set
            {
                _currentStore = value;
                UpdateStoreContext();
            }
        }

        public string GetCurrentRegionId()
        {
            return _currentRegion;
        }

        /// <summary>
        /// GameItemFacade is resolved lazily on first use; _currentRegion is set only by
        /// SelectShopBuildingsRegion, so before that call the lookup is made with a null id.
        /// </summary>
        public string GetCurrentRegionName()
        {
            if ( _gameItemFacade == null )
                _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

            return _gameItemFacade.GetGameItemById( _currentRegion, GameItemType.Region ).Name;
        }

        /// <summary>
        /// The region is stored before filtering because IsValidBuildingForFilter compares against
        /// _currentRegion, and the message goes out only after Buildings has been rebuilt.
        /// </summary>
        public void SelectShopBuildingsRegion( string regionId )
        {
            if ( _buildings == null )
                _buildings = ServiceFactory.Instance.Resolve<BuildingFacade>();

            _currentRegion = regionId;
            FilterAndAssignBuildings();
            MessageRouter.RaiseMessage( new RegionSelectedMessage { Origin = RegionSelectedMessage.EOrigin.Shop, RegionId = regionId } );
        }

        private void FilterAndAssignBuildings()
        {
            Buildings.Clear();

            List<BuildingDataInfo> buildings = _buildings.GetBuildingsList( EBuildingSubtype.House );
            for ( int i = 0; i < buildings.Count; i++ )
            {
                if ( IsValidBuildingForFilter( buildings[i] ) )
                {
                    Buildings.Add( buildings[i] );
                }
            }
        }

        private bool IsValidBuildingForFilter( BuildingDataInfo buildingDataInfo )
        {
            // Buildings with no related region list are excluded rather than matched.
            return buildingDataInfo.GameItem.RelatedRegionList != null && buildingDataInfo.GameItem.RelatedRegionList.Contains( _currentRegion );
        }

        /// <summary>
        /// Returns the id of the first store with the given identifier, or null when none matches.
        /// </summary>
        public string GetStorePlayerItemId(EStoreIdentifier storeIdentifier)
        {
            for (int i=0; i < _stores.Count; i++)
            {
                if (_stores[i].StoreIdentifier == storeIdentifier)
                {
                    return _stores[i].PlayerItemId;
                }
            }
            return null;
        }

        public void SelectStore( EStoreIdentifier storeIdentifier )
        {
            CurrentStore = _stores.Find(store => store.StoreIdentifier == storeIdentifier);
        }
        public void SelectStore( string playerStoreId )
        {
            // The loop does not stop at a match, so when stores share an id the last one ends up
            // selected and each match raises its own update; with no match, CurrentStore stays as
            // it was and no message is sent.
            for ( int idx = 0; idx < _stores.Count; idx ++ )
            {
                if ( string.Equals(_stores[idx].PlayerItemId, playerStoreId) )
                {
                    CurrentStore = _stores[ idx ];
                }
            }
        }

        public void SelectStore( PlayerItemStore store )
        {
            CurrentStore = store;
        }

        /// <summary>
        /// Public so it can also serve as the store list callback; it sends whatever CurrentStore
        /// holds, possibly null.
        /// </summary>
        public void UpdateStoreContext()
        {
            MessageRouter.RaiseMessage( new StoreContextUpdate( CurrentStore ) );
        }

        /// <summary>
        /// Track a Store event.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="transactionId">Transaction ID, can be null</param>
        /// <param name="productId">Product ID, can be null</param>
        /// <param name="productPrice">Product price, can be null</param>
        public void TrackShopEvent( string eventName, string transactionId = null, string productId = null, string productPrice = null )
        {
            // The player id and store version are cached by the first call that finds them; the
            // version comes from whichever store is current at that moment and is not refreshed
            // when another store is selected later.
            if (string.IsNullOrEmpty(_playerId))
            {
                _playerId = AccountSystem.Instance.Owner;
            }

            if ( string.IsNullOrEmpty(_storeVersion) && CurrentStore != null)
            {
                _storeVersion = CurrentStore.Version.ToString();
            }

            AnalyticsManager.Instance.TrackStoreEvent(eventName, _storeVersion, _playerId, transactionId, productId, productPrice);
        }

        public void TrackStoreProductDisplayEvent(string productType, string productId, string price, string productName, int availableCount)
        {
            if (string.IsNullOrEmpty(_playerId))
            {
                _playerId = AccountSystem.Instance.Owner;
            }

            if (string.IsNullOrEmpty(_storeVersion) && CurrentStore != null)
            {
                _storeVersion = CurrentStore.Version.ToString();
            }

            // With no current store, the store name and id are sent to analytics as empty strings
            // rather than null.
            string customStoreName = string.Empty;
            string storeId = string.Empty;
            if (CurrentStore != null)
            {
                customStoreName = AnalyticsManager.Instance.ToStoreAction(CurrentStore.StoreIdentifier);
                storeId = CurrentStore.PlayerItemId;
            }

            AnalyticsManager.Instance.TrackStoreProductDisplayEvent(customStoreName, storeId, productType, productId, _playerId, price, productName, availableCount);
        }

        /// <summary>
        /// Loads the session provider from Resources on first use and caches it, maps the element
        /// to a store identifier, selects that store, then opens the SHOP_GENERIC UI state with the
        /// identifier's name as its context.
        /// </summary>
        public void OpenStoreForElement(EStoreElement element) 
        {
            if(_storeSessionProvider == null)
            {
                _storeSessionProvider = (StoreSessionContextScriptableObject)Resources.Load("data/StoreSessionContextScriptableObject");
            }
            EStoreIdentifier resultStore = _storeSessionProvider.GetContext(element);
            SelectStore( resultStore );
            UIManager.Instance.ChangeState( "SHOP_GENERIC", true, new UIContext { { "context", resultStore.ToString() } } );
        }

        private StoreSessionContextScriptableObject _storeSessionProvider;
    }

    /// <summary>
    /// Message raised through MessageRouter whenever the selected store is set or refreshed;
    /// CurrentStore may be null.
    /// </summary>
    public class StoreContextUpdate
    {
        public PlayerItemStore CurrentStore;

        public StoreContextUpdate(PlayerItemStore currentStore)
        {
            CurrentStore = currentStore;
        }
    }
}
