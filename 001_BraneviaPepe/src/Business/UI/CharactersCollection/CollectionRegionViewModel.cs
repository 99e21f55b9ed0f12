/*
 * Drives one region toggle on the collection screen, where an empty region id stands for all
 * regions. OnShow resolves the region item and the services once, refreshes, and then listens for
 * inventory changes until hidden. It refreshes again when character pieces arrive that concern
 * this region. Each refresh counts unlocked characters, decides whether the region is blocked, and
 * reselects the toggle if the facade's current region is this one. It then picks the label and
 * badge for the all-regions, blocked or open case. Selecting the toggle writes this region into
 * the collection facade.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using System.Collections.Generic;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using JetBrains.Annotations;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Messaging;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
    public class CollectionRegionViewModel : ToggleItemViewModel
    {
        /// <summary>
        /// Set in the inspector; an empty value makes this the all-regions entry.
        /// </summary>
        [SerializeField]
        [UsedImplicitly]
        private string _regionId;
        private CollectionFacade _collection;
        private InventoryFacade _inventory;
        private GIRegion _region;
        private LocalizationService _localeService;

        public PropertyBinding<string>   Name;
        public PropertyBinding<string>   Items;
        public PropertyBinding<bool>     Blocked;
        public PropertyBinding<IEnumerable<string>> NotificationText;

        public string RegionId
        {
            get { return _regionId; }
        }

        public override void OnShow()
        {
            if (_region == null)
            {
                // Resolved once and cached; a null result leaves the region blocked.
                _region =
                    ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_regionId, GameItemType.Region) as
                        GIRegion;
            }

            if (_localeService == null)
            {
                _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }

            if (_collection == null)
            {
                _collection = ServiceFactory.Instance.Resolve<CollectionFacade>();
            }

            if (_inventory == null)
            {
                _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            }

            // UpdateData reads all the fields filled above, so they are set before it runs.
            base.OnShow();
            UpdateData();
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            base.OnHide();
        }

        private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
        {
            for (int i = 0; i < obj.Items.Count; i++)
            {
                PlayerItem playerItem = obj.Items[i];
                if (playerItem.Type == Branevia.Pepe.Business.Gameplay.Inventory.Enumerations.EPlayerItemType.CharacterPiece)
                {
                    // The all-regions entry refreshes on any character piece, a region entry only
                    // when the item id equals the region's id; the break limits this to one
                    // refresh per message.
                    if (string.IsNullOrEmpty(_regionId) || (_region != null && playerItem.ItemId == _region.Id))
                    {
                        UpdateData();
                        break;
                    }
                }
            }
        }

        private void UpdateData()
        {

            List<CharacterDataInfo> collectionList = _collection.GetCollectionList(_regionId);
            int unlockedCount = 0;
            if (collectionList != null)
            {
                for (int i = 0; i < collectionList.Count; i++)
                {
                    if (collectionList[i].Unlocked)
                    {
                        unlockedCount++;
                    }
                }
            }
            // Blocked when the region item is missing or the player owns no inventory item with
            // this region id.
            Blocked.Value = (_region == null || _inventory.GetItem(_regionId) == null);
            // If the facade already has this region selected, each refresh puts the toggle back
            // into the selected state.
            if (_collection.Region.Equals(_regionId))
            {
                OnSelect();
            }
            NotificationBadgeManager notificationBadgeManager = NotificationBadgeManager.Instance;
            // Unlocked over total characters in the region, e.g. 3 of 12 unlocked gives "3/12".
            Items.Value = unlockedCount + "/" + _collection.GetCollectionList(_regionId).Count;
            string name;
            // The empty id is tested before Blocked, so the all-regions entry gets the overview
            // label and overall badge whatever Blocked holds.
            if (string.IsNullOrEmpty(_regionId))
            {
                name = _localeService.Localize("ui_text_collection_overview_all");
                int value = notificationBadgeManager.GetNotificationValue<CollectionNotificationBadgeNode>(null);
                NotificationText.Value = InGameNotificationUtils.Format(value);
            }
            else if (Blocked.Value)
            {
                // Blocked regions show the region level text from the localization service and no
                // badge.
                name = _localeService.GetRegionFormattedLevel(_region);
                NotificationText.Value = null;
            }
            else
            {
                // The region name is lowercased before formatting; a missing region or name gives
                // an empty string.
                string regionName = (_region != null && !string.IsNullOrEmpty(_region.Name)) ? _region.Name.ToLower() : string.Empty;
                name = _localeService.GetRegionNameFormatted(regionName);
                int value = notificationBadgeManager.GetNotificationValue<CollectionRegionNotificationBadgeNode>(_regionId);
                NotificationText.Value = InGameNotificationUtils.Format(value);
            }
            Name.Value = string.IsNullOrEmpty(name) ? string.Empty : name.ToUpper();
        }

        public override void OnSelect()
        {
            // OnSelect may be called before OnShow has resolved the facade, so it resolves the
            // facade itself.
            if (_collection == null)
                _collection = ServiceFactory.Instance.Resolve<CollectionFacade>();

            base.OnSelect();
            _collection.SelectRegion(_regionId);
        }
    }
}
