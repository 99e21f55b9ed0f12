/*
 * Keeps the badges on the city builder's menu buttons in step with game state. Awake resolves the
 * facades and reads the battle cost once. OnShow recomputes every badge and then subscribes to
 * inventory, goal, revenge and city-event messages, and OnHide removes those same four listeners.
 * Each handler reruns only the Update methods whose inputs that message can change. Each Update
 * method writes either a formatted count or a single "!" (null clears it) into a PropertyBinding
 * that the view reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Revenge;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public class CityBuilderButtonsViewModel : ViewModel
    {
        private InventoryFacade _inventory;
        private BuildingFacade _buildings;
        private CharacterFacade _characters;
        private BankFacade _bank;
        private DeliverySystemFacade _deliverySystemFacade;
        private GoalFacade _goalFacade;

        public PropertyBinding<IEnumerable<string>> GachaNotificationText;
        public PropertyBinding<IEnumerable<string>> ShopNotificationText;
        public PropertyBinding<IEnumerable<string>> CollectionNotificationText;
        public PropertyBinding<IEnumerable<string>> BankNotificationText;
        public PropertyBinding<IEnumerable<string>> BattleNotificationText;
        public PropertyBinding<IEnumerable<string>> PlayerGoalsNotificationText;
        public PropertyBinding<IEnumerable<string>> AchievementsNotificationText;
        public PropertyBinding<bool> UnlockCharacterHighlightBinding;

        /// <summary>
        /// Battle cost item and quantity are filled once in Awake and reused both to filter
        /// inventory messages and to test affordability.
        /// </summary>
        private string _battleCostItemId;
        private int _battleCostQuantity;

        public CityBuilderButtonsViewModel()
        {

        }

        protected override void Awake()
        {
            base.Awake();
            _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _buildings = ServiceFactory.Instance.Resolve<BuildingFacade>();
            _characters = ServiceFactory.Instance.Resolve<CharacterFacade>();
            _deliverySystemFacade = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();
            _bank = ServiceFactory.Instance.Resolve<BankFacade>();
            _goalFacade = ServiceFactory.Instance.Resolve<GoalFacade>();
            var matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            _battleCostItemId = matchMakingFacade.BattleConfig.BattleCostItemId;
            _battleCostQuantity = matchMakingFacade.BattleConfig.BattleCostQuantity;
        }

        public override void OnShow()
        {
            base.OnShow();

            // Every badge is computed before the listeners are added, so the buttons are correct
            // as soon as the view shows, even if no message arrives.
            UpdateTokensAvailable();
            UpdateBuildingsAvailable();
            UpdateCharactersAvailable();
            UpdateBanksAvailable();
            UpdatePlayerGoalsAvailable();
            UpdateBattlesAvailable();

            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            MessageRouter.AddListener<PlayerGoalsUpdatedMessage>(OnPlayerGoalsUpdatedMessageReceived);
            MessageRouter.AddListener<RevengeStateChanged>(OnRevengeStateChanged);
            MessageRouter.AddListener<CityEventStatusMessage>(OnCityEventStatusMessageReceived);
        }

        public override void OnHide()
        {
            // Must mirror the four AddListener calls in OnShow; a listener left out here would
            // stay registered after the view hides.
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            MessageRouter.RemoveListener<PlayerGoalsUpdatedMessage>(OnPlayerGoalsUpdatedMessageReceived);
            MessageRouter.RemoveListener<RevengeStateChanged>(OnRevengeStateChanged);
            MessageRouter.RemoveListener<CityEventStatusMessage>(OnCityEventStatusMessageReceived);
            base.OnHide();
        }

        private void OnPlayerGoalsUpdatedMessageReceived(PlayerGoalsUpdatedMessage obj)
        {
            UpdatePlayerGoalsAvailable();
        }

        /// <summary>
        /// A single message can trigger several updates. For example, a message holding one
        /// Material item refreshes both the shop and collection badges, since both count material
        /// needs, but not the gacha or bank badges.
        /// </summary>
        private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
        {
            if (obj.Items.Any(i => i.Type == EPlayerItemType.Token))
            {
                UpdateTokensAvailable();
            }

            if (obj.Items.Any(i => i.Type == EPlayerItemType.Material || i.Type == EPlayerItemType.Currency))
            {
                UpdateBuildingsAvailable();
            }

            if (obj.Items.Any(i => i.Type == EPlayerItemType.CharacterPiece || i.Type == EPlayerItemType.Material))
            {
                UpdateCharactersAvailable();
            }
            
            if (obj.Items.Any(i => i.Type == EPlayerItemType.Crate))
            {
                UpdateBanksAvailable();
            }

            // Matched by item id rather than type, because the battle cost is one specific item.
            if (obj.Items.Any(i => i.ItemId == _battleCostItemId))
            {
                UpdateBattlesAvailable();
            }
        }
        
        private void OnRevengeStateChanged(RevengeStateChanged obj)
        {
            UpdateBanksAvailable();
        }
        
        private void OnCityEventStatusMessageReceived(CityEventStatusMessage obj)
        {
            // Only the Collect status refreshes the bank badge; other statuses are ignored.
            if(obj.Status == ECityEventStatus.Collect)
            {
                UpdateBanksAvailable();
            }
        }

        private void UpdatePlayerGoalsAvailable()
        {
            // Goals and achievements are counted separately, each by its Claimable entries.
            var playerGoalsAvailable = _goalFacade.Goals.Count(i => i.State == EGoalState.Claimable);
            PlayerGoalsNotificationText.Value = playerGoalsAvailable.Format();

            var playerAchievementsAvailable = _goalFacade.Achievements.Count(i => i.State == EGoalState.Claimable);
            AchievementsNotificationText.Value = playerAchievementsAvailable.Format();
        }

        private void UpdateTokensAvailable()
        {
            GachaNotificationText.Value = _inventory.Token.Tickets.Format();
        }

        private void UpdateBuildingsAvailable()
        {
            // A building counts when it has an available owner and is either purchasable and
            // affordable, or upgradable. A building that can be upgraded but has no available
            // owner is not counted.
            var buildingsAvailable = _buildings.GetBuildingsList(Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype.All).Count(i => i.HasAnyAvailableOwner && ((i.IsPurchaseAvailable && i.CanPurchase) || i.CanUpgradeThisBuilding));
            ShopNotificationText.Value = buildingsAvailable.Format();
        }

        private void UpdateCharactersAvailable()
        {
            // The total adds three flag counts rather than counting distinct characters. One
            // character that can both upgrade quality and evolve adds 2. The character list is
            // fetched once per count.
            var canUpgradeQuality = _characters.GetCharactersList().Count(i => i.CanUpgradeQuality);
            var canEvolve = _characters.GetCharactersList().Count(i => i.CanEvolve);
            var canUnlock = _characters.GetCharactersList().Count(character => character.CanUnlock);
            var totalCharactersAvailable = canUpgradeQuality + canEvolve + canUnlock;
            CollectionNotificationText.Value = totalCharactersAvailable.Format();
            // The unlock highlight is on only when at least one character can be unlocked,
            // whatever the other counts are.
            UnlockCharacterHighlightBinding.Value = canUnlock > 0;
        }

        private void UpdateBanksAvailable()
        {
            // Only the first crate slot of each bank is checked, and First throws on a bank with
            // no slots. A bank qualifies when that slot is Revenge or Lost, or is Busy or
            // Contested with its crate timer at zero or below.
            var banksAvailable = _bank.GetAvailableBanks().Any(bank => bank.CrateSlots().First().Status == BankSlotStatus.Revenge ||
                                                                       bank.CrateSlots().First().Status == BankSlotStatus.Lost ||
                                                                       (bank.CrateSlots().First().Status == BankSlotStatus.Busy && bank.CrateSlots().First().Crate.TimeToOpenInSeconds <= 0) ||
                                                                       (bank.CrateSlots().First().Status == BankSlotStatus.Contested && bank.CrateSlots().First().Crate.TimeToOpenInSeconds <= 0));
            var attackLogAvailable = _inventory.GetItemsByType(EPlayerItemType.DefenseLog).Any();


            // The || chain binds before ?:, so any one of the three conditions shows "!". When
            // none holds, null clears the badge.
            var notificationValue = banksAvailable || _deliverySystemFacade.HasCrateAvailable || attackLogAvailable ? new[] {"!"} : null;

            BankNotificationText.Value = notificationValue;
        }

        private void UpdateBattlesAvailable()
        {
            // With a cost quantity of 5, holding 5 of the item shows "!", while holding 4 clears
            // the badge.
            var hasCostsAvailable = _inventory.GetItemQuantity(_battleCostItemId) >= _battleCostQuantity;
            var notificationValue = hasCostsAvailable ? new[]{"!"} : null;
            BattleNotificationText.Value = notificationValue;
        }

        public void OnBackButtonPressed()
        {
            // Switches the UI manager to the "QUIT_GAME" state, passing false as the second
            // argument.
            Branevia.UI.Base.UIManager.Instance.ChangeState("QUIT_GAME", false);
        }
    }
}
