/*
 * Side-panel entry for one gacha. From the GachaSideButtonData given in SetData, it shows the
 * gacha's name, icon, toggle and available-spin badge, and marks a regional gacha as blocked when
 * its region is not owned. OnShow resolves services once, subscribes to gacha changes, inventory
 * messages and UI state changes, then refreshes. Inventory and UI state events lead to a full
 * UpdateData, while gacha changes only touch the toggle and badge. OnDestroy drops the
 * subscriptions and the icon. Selecting the entry hands its tag to the callback stored in the
 * data.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Gacha
{
    public class GachaRegionViewModel : ViewModel
    {
        public PropertyBinding<string> RegionName = new PropertyBinding<string>();
        public PropertyBinding<string> GameItemName = new PropertyBinding<string>();

        public PropertyBinding<bool> Blocked = new PropertyBinding<bool>();
        public PropertyBinding<Sprite> RegionIcon = new PropertyBinding<Sprite>();

        public PropertyBinding<ToggleGroup> GroupToggle = new PropertyBinding<ToggleGroup>();
        public PropertyBinding<bool> EnableToggle = new PropertyBinding<bool>();

        public PropertyBinding<string[]> AvailableSpins = new PropertyBinding<string[]>();

        private GachaSideButtonData _sideButtonData;

        private bool _initialized;

        private InventoryFacade _inventory;
        private GameItemFacade _gameItem;
        private CharacterFacade _character;
        private GachaFacade _gachaFacade;
        private LocalizationService _locale;

        public override void SetData(object data)
        {
            // Soft cast: any other type leaves the data null, and UpdateData then changes nothing.
            _sideButtonData = data as GachaSideButtonData;
        }

        public override void OnShow()
        {
            Initialize();
            base.OnShow();

            _gachaFacade.OnGachaChanged += OnGachaChanged;

            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            UIManager.Instance.OnAfterViewStateChange += OnUiStateChange;

            UpdateData();
        }

        private void OnDestroy()
        {
            RegionIcon.Value = null;
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            _gachaFacade.OnGachaChanged -= OnGachaChanged;
            UIManager.Instance.OnAfterViewStateChange -= OnUiStateChange;
        }

        private void Initialize()
        {
            // Services are resolved on the first show only and kept for the life of the object.
            if (!_initialized)
            {
                _initialized = true;

                _inventory = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
                _gameItem = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
                _character = Frictionless.ServiceFactory.Instance.Resolve<CharacterFacade>();
                _locale = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
                _gachaFacade = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>();
            }
        }

        private void OnGachaChanged(string selectedTag)
        {
            if (_sideButtonData != null)
            {
                // Only the entry whose tag equals the selected tag becomes enabled. The flag is
                // written back into the data, so later UpdateData calls keep it.
                _sideButtonData.IsToggleEnabled = (_sideButtonData.GachaTag == selectedTag);
                EnableToggle.Value = _sideButtonData.IsToggleEnabled;
            }

            // Only the enabled entry refreshes its spin badge here; the others keep their last
            // value.
            if (_sideButtonData != null && _sideButtonData.IsToggleEnabled)
            {
                var availableSpins = NotificationBadgeManager.Instance.GetNotificationValue<GachaNotificationBadgeNode>(_sideButtonData.Gacha.Id);
                AvailableSpins.Value = InGameNotificationUtils.FormatSingle(availableSpins);
            }
        }

        private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
        {
            UpdateData();
        }

        private void OnUiStateChange(string previousState, string currentState, int layer, object context)
        {
            UpdateData();
        }

        private void UpdateData()
        {
            if (_sideButtonData == null)
                return;
            
            // An unknown tag leaves every binding at its previous value.
            var gacha = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>().GetGachaImplByTag(_sideButtonData.GachaTag);
            if (gacha == null)
                return;

            GameItemName.Value = _sideButtonData.Gacha.Name;

            // The default label is the localized short description, replaced below only for a
            // blocked regional gacha.
            RegionName.Value = ResolveGachaName(_sideButtonData.GachaTag);
            Blocked.Value = false;

            GroupToggle.Value = _sideButtonData.GroupToggle;
            EnableToggle.Value = _sideButtonData.IsToggleEnabled;

            // Only regional gachas with a region id can be blocked. For example, a regional gacha
            // whose region is missing from the inventory ends with Blocked true, the region's
            // formatted level as its name, and no spin badge.
            if (!string.IsNullOrEmpty(_sideButtonData.Gacha.RegionId) && _sideButtonData.IsRegional)
            {
                var region = _inventory.GetItem(_sideButtonData.Gacha.RegionId);

                Blocked.Value = region == null;

                if (Blocked.Value)
                {
                    var giRegion = _gameItem.GetGameItemById(_sideButtonData.Gacha.RegionId, GameItemType.Region) as GIRegion;
                    RegionName.Value = _locale.GetRegionFormattedLevel(giRegion);
                }
            }

            RegionIcon.Value = _sideButtonData.SideButtonImage;

            UpdateNotification();
        }

        private void UpdateNotification()
        {
            if (Blocked.Value)
            {
                // A blocked entry shows no badge at all, rather than a count.
                AvailableSpins.Value = null;
                return;
            }

            var availableSpins =NotificationBadgeManager.Instance.GetNotificationValue<GachaNotificationBadgeNode>(_sideButtonData.Gacha.Id);
            AvailableSpins.Value = InGameNotificationUtils.FormatSingle(availableSpins);
        }

        private string ResolveGachaName(string gachaTag)
        {
            var gachaImpl = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>().GetGachaImplByTag(gachaTag);
            // Throws if the tag has no gacha implementation; UpdateData checks for that before
            // calling.
            return _locale.Localize(gachaImpl.ShortDescriptionKey);
        }

        public void SelectGacha()
        {
            // The callback must be set in the data; it receives this entry's tag.
            _sideButtonData.SelectGachaCallback.Invoke(_sideButtonData.GachaTag);
        }

        public string GetGachaTag()
        {
            return _sideButtonData.GachaTag;
        }
    }
}
