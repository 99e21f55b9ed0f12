/*
 * Drives the popup that lets the player build a character's house. On show it reads the current
 * character from the city facade, selects it in the collection facade and fills the name, house
 * icon, description, gold cost, material list and buildability bindings. While shown it listens
 * for inventory messages and refreshes when one of them touches the character's player item.
 * OpenBuild either opens the gold store, requests a new building at the viewport centre, or starts
 * editing an existing house item. After each enable it waits one frame and then repositions the
 * requirements panel binding.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI.Materials;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterMission
{
    public class CharacterMissionBuildViewModel : ViewModel
    {
        /// <summary>
        /// Assigned in the Unity inspector; SetRequirementLastPos does nothing while it is unset.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private RectTransform _requirementsRectTransform;
        
        private Core.PepePlatform.Mission.PlayerAction _currentPlayerAction;
        private CharacterDataInfo _charInfo;
        private CityFacade _cityFacade;
        private CollectionFacade _collectionFacade;
        private LocalizationService _locale;
        private StoreLinkFacade _storeLink;
        private Vector3 _viewportPosition;
        private AssetFacade _assetFacade;
        private InventoryFacade _inventoryFacade;
        
        public PropertyBinding<string> CharacterName;
        public PropertyBinding<string> HouseDescription;
        public PropertyBinding<string> HouseIconPath;
        public PropertyBinding<int> HouseCost;
        public PropertyBinding<bool> HouseHasCost;
        public PropertyBinding<bool> CanBuildHouse;
        public PropertyBinding<bool> HasSufficientGold;
        public PropertyBinding<IEnumerable<MaterialRequirementItemInfo>> MaterialList;
        public PropertyBinding<Vector3> RequirementPosition;
        
        protected override void Awake()
        {
            base.Awake();
            _cityFacade         = Frictionless.ServiceFactory.Instance.Resolve<CityFacade>();
            _collectionFacade   = Frictionless.ServiceFactory.Instance.Resolve<CollectionFacade>();
            _locale             = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
            _storeLink          = Frictionless.ServiceFactory.Instance.Resolve<StoreLinkFacade>();
            // In viewport coordinates (0.5, 0.5) is the centre of the screen; OpenBuild sends this
            // point when it asks for a new building.
            _viewportPosition   = new Vector3(0.5f, 0.5f);
            _assetFacade        = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>();
            _inventoryFacade    = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
        }
        
        public override void OnShow()
        {
            base.OnShow();
            // Added on show and removed in OnHide, so inventory refreshes happen only while the
            // popup is visible.
            MessageRouter.AddListener<Core.PepePlatform.Events.InventoryItemsMessage>(OnInventoryChange);
            _charInfo = _cityFacade.GetCharacterData();
            
            UpdateCharacterInfo();
            _collectionFacade.SelectCharacter(_charInfo.GameItem.Id);
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<Core.PepePlatform.Events.InventoryItemsMessage>(OnInventoryChange);
            base.OnHide();
        }

        public void OnEnable()
        {
            // The positioning is deferred by one frame through the coroutine, so it reads the
            // RectTransform sizes a frame after enable instead of on the enabling frame itself.
            StartCoroutine(WaitOneFrameThen(SetRequirementLastPos));
        }
        
        private IEnumerator WaitOneFrameThen(System.Action then)
        {
            yield return null;
            then?.Invoke();
        }
        
        private void OnInventoryChange(Core.PepePlatform.Events.InventoryItemsMessage evt)
        {
            if (_charInfo == null)
                return;
            
            // Refreshes only when the message contains an item whose PlayerItemId matches the
            // character's own; any other inventory change is ignored.
            var houseItem = evt.Items.FirstOrDefault(e => e.PlayerItemId == _charInfo.PlayerItem.PlayerItemId);
            if (houseItem != null)
                UpdateCharacterInfo();
        }
        
        private void SetRequirementLastPos()
		{
			RectTransform selfTransform = GetComponent<RectTransform>();

			if (selfTransform == null || _requirementsRectTransform == null)
				return;

			// Nothing moves when the requirements panel is narrower than this view.
			if(_requirementsRectTransform.sizeDelta.x < selfTransform.sizeDelta.x)
				return;
			
			// Half the width difference; for example, a 400-wide requirements panel inside a
			// 300-wide view gives an offset of 50, added to the panel's x position.
			float offset = (_requirementsRectTransform.sizeDelta.x - selfTransform.sizeDelta.x) / 2;
			RequirementPosition.Value = new Vector3(_requirementsRectTransform.position.x + offset, 0);
		}
        
        private void UpdateNoHouseIcon()
        {
            // Without house data only a warning is logged, and the house bindings keep whatever
            // values they held before.
            if (_charInfo.GetHouseDataInfo() != null)
            {
                var house = _charInfo.GetHouseDataInfo();

                HouseIconPath.Value = _assetFacade.GetBuildingIconPath(house.GameItem.Name);

                string houseName = _locale.Localize(house.GameItem.Name + "_name");
                HouseDescription.Value = _locale.Localize("ui_text_actions_pop_up_build_text").Replace("<House name>", houseName);
				HouseCost.Value        = house.PurchaseCost;

				// The cost is shown only when it is positive. The gold check uses the inventory's
				// current gold, so a free house counts as affordable whenever gold is zero or
				// more.
				HouseHasCost.Value         = HouseCost.Value > 0;
                HasSufficientGold.Value    = _inventoryFacade.Currency.Gold >= HouseCost.Value; 

				// A new list is built on every refresh and assigned as a whole, so the binding
				// always receives a fresh reference.
				List<MaterialRequirementItemInfo> materials = new List<MaterialRequirementItemInfo>();
				foreach (var requiredMaterial in house.RequiredMaterials)
				{
				    materials.Add(new MaterialRequirementItemInfo(requiredMaterial));
				}
				MaterialList.Value = materials;

				// Buildability is taken directly from the house data's CanPurchase and is
				// independent of HasSufficientGold.
				CanBuildHouse.Value = house.CanPurchase;
            }
            else
            {
                DebugLog.Warning("character \"" + _charInfo.GameItem.Name + "\" (" + _charInfo.GameItem.Id + ") without house.", ELogCategory.Mission);
            }
        }

        private void UpdateCharacterInfo()
        {
            if (_charInfo == null)
                return;

            // Same key scheme as the description panel: the item name plus "_name", localized and
            // upper-cased.
            CharacterName.Value = _locale.Localize(_charInfo.GameItem.Name + "_name").ToUpper();

            UpdateNoHouseIcon();
        }

        public void OpenBuild()
        {
            var houseDataInfo = _charInfo.GetHouseDataInfo();
            // Picks the first house player item whose ClientData is null or empty; if one exists,
            // it is edited instead of adding another building.
            var playerHouseItem = houseDataInfo.PlayerItems.FirstOrDefault(i => string.IsNullOrEmpty(i.ClientData));

            // This gold comparison reads the house data's own Gold value, not the inventory
            // facade. When the cost is higher, the gold section of the store opens and nothing is
            // built.
            if (houseDataInfo.PurchaseCost > houseDataInfo.Gold)
            {
                _storeLink.LinkToStore(Gameplay.RecipeChecker.EStoreElement.Gold);
                return;
            }
            
            if (playerHouseItem == null)
                MessageRouter.RaiseMessage(new EventBuilding_AddBuilding { GameItemID = houseDataInfo.GameItem.Id , ViewportPosition = _viewportPosition });
            else
                MessageRouter.RaiseMessage(new EventEdit_StartEdit { ItemId = playerHouseItem.ItemId });
        }
    }
}
