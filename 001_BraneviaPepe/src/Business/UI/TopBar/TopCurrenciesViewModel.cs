/*
 * Drives the top bar's currency and energy display. OnUiInitialized must run before OnShow, since
 * OnShow reads _inventoryFacade and _topBarPreviewFacade. OnShow seeds the counters from inventory
 * and subscribes to UI view-state changes and PreviewChangedMessage. It then enables the items
 * whose TopBarItemsConfig lists a currently active UI state, falling back to the default
 * configuration. Preview messages then move individual counters and pulse gain feedback, each
 * view-state change re-runs the energy refresh and item selection, and Update ticks the
 * leaderboard payout timer and the energy timer every frame. OnHide removes both subscriptions.
 */
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.TopBar;
using Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies;
using Branevia.UI.Base;
using Frictionless;
using System;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.UI.TopBar
{
    public class TopCurrenciesViewModel : ViewModel
    {
        /// <summary>
        /// Cached by SetupBattleEnergies; its IsCountingDown flag decides whether
        /// UpdateCampaignEnergy or UpdateEnergyTimer writes CampaignEnergy.
        /// </summary>
        private BattleEnergyItem _campaignEnergyItem;

        public PropertyBinding<int> Tickets;
        public PropertyBinding<int> GoldenTickets;
        public PropertyBinding<int> Gold;
        public PropertyBinding<int> Gem;
        public PropertyBinding<int> Trophy;
        public PropertyBinding<string> CampaignEnergy;
        public PropertyBinding<string> ChallengeEnergy;
        public PropertyBinding<string> ActionPoints;
        public PropertyBinding<float> ActionPointsProgressBar;

        public PropertyBinding<bool> EnableTickets;
        public PropertyBinding<bool> EnableGoldenTickets;
        public PropertyBinding<bool> EnableGold;
        public PropertyBinding<bool> EnableGems;
        public PropertyBinding<bool> EnableTrophies;
        public PropertyBinding<bool> EnableMaterial;
        public PropertyBinding<bool> EnableCampaignEnergy;
        public PropertyBinding<bool> EnableChallengeEnergy;

        public PropertyBinding<bool> PlayTicketsFeedback;
        public PropertyBinding<bool> PlayGoldenTicketsFeedback;
        public PropertyBinding<bool> PlayGoldFeedback;
        public PropertyBinding<bool> PlayGemsFeedback;
        public PropertyBinding<bool> PlayTrophyFeedback;

        public PropertyBinding<bool> ShowLeaderboardsPayoutTimer;
        public PropertyBinding<string> LeaderboardsPayoutTimer;
        /// <summary>
        /// Seconds left until leaderboard payout, loaded by SetupLeaderboardTimer and decremented
        /// each frame by UpdateLeaderboardPayoutTimer.
        /// </summary>
        private double _payoutTimeTotalSeconds;

        /// <summary>
        /// Each entry enables its ItemsToActivate while any of its States is an active UI state;
        /// _defaultConfiguration applies when none match.
        /// </summary>
        [SerializeField] private List<TopBarItemsConfig> _topBarItemsConfiguration;
        [SerializeField] private TopBarItemsConfig _defaultConfiguration;

        private TopBarPreviewFacade _topBarPreviewFacade;
        private InventoryFacade _inventoryFacade;
        
        /// <summary>
        /// Tracks the OnAfterViewStateChange subscription so OnDestroy only unsubscribes after
        /// OnShow added it and OnHide has not already removed it.
        /// </summary>
        private bool _registeredListeners;

        private EventLeaderboardFacade _eventLeaderboardFacade;
        private LeaderboardFacade _leaderboardFacade;
        private LocalizationService _localizationService;
        
        public TopCurrenciesViewModel() { }

        void SetupBattleEnergies()
        {
            _campaignEnergyItem = _topBarPreviewFacade.GetCampaignEnergyItem();
        }

        /// <summary>
        /// Passes the daily battle energy numbers on to the preview facade; no binding is written
        /// here.
        /// </summary>
        void UpdateDailyBattleEnergy(string tokenId, int available, int total)
        {
            _topBarPreviewFacade.UpdateDailyEnergy(tokenId, available, total);
        }

        void UpdateCampaignEnergy(string tokenId, int available, int total)
        {
            _topBarPreviewFacade.UpdateCampaignEnergy(tokenId, available, total);
            
            // While the item counts down, UpdateEnergyTimer owns the displayed text, so only the
            // settled value is written here.
            if (!_campaignEnergyItem.IsCountingDown)
            {
                CampaignEnergy.Value = _campaignEnergyItem.Value;
            }
        }

        void UpdateEnergyTimer()
        {
            _topBarPreviewFacade.UpdateEnergyTimer();

            // Runs every frame from Update; the text is copied only while campaign energy is shown
            // and the item is counting down.
            if (EnableCampaignEnergy.Value && _campaignEnergyItem.IsCountingDown)
            {
                CampaignEnergy.Value = _campaignEnergyItem.Value;   
            }
        }

        void UpdateChallengeEnergy()
        {
            ChallengeEnergy.Value = _topBarPreviewFacade.GetChallengeEnergy();
        }

        /// <summary>
        /// Resolves the facades that OnShow and the update methods use without null checks;
        /// SetupBattleEnergies needs _topBarPreviewFacade, so it comes after.
        /// </summary>
        public override void OnUiInitialized()
        {
            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _topBarPreviewFacade = ServiceFactory.Instance.Resolve<TopBarPreviewFacade>();
            
            SetupBattleEnergies();
        }

        void OnDestroy()
        {
            if (!_registeredListeners)
                return;

            UIManager.Instance.OnAfterViewStateChange -= OnViewStateChange;

            _registeredListeners = false;
        }

        public override void OnShow()
        {
            base.OnShow();

            // Seeded from the inventory directly, then overwritten with the preview facade's
            // values in UpdateFromInventory below.
            Gold.Value = _inventoryFacade.Currency.Gold;
            Gem.Value = _inventoryFacade.Currency.Gem;
            Trophy.Value = _inventoryFacade.Currency.Trophy;

            UIManager.Instance.OnAfterViewStateChange += OnViewStateChange;

            _registeredListeners = true;

            UpdateFromInventory();
            // On the first show _leaderboardFacade is still null here, so any
            // SetupLeaderboardTimer call hides the payout timer; the first Update after the
            // resolves below sets it up again.
            UpdateConfiguration();

            _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
            _leaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
            _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            

            // Removed again in OnHide; each message may carry several reward types, applied one by
            // one.
            MessageRouter.AddListener<PreviewChangedMessage>(OnTopBarPreviewChanged);
        }

        void SetupLeaderboardTimer()
        {
            var isHomeState  = UIManagerUtils.IsAtHomeScreenUIStateOnly();

            // The timer is shown only on the home screen with an initialized leaderboard facade;
            // otherwise it is hidden and _payoutTimeTotalSeconds keeps its last value.
            if (_leaderboardFacade == null || !_leaderboardFacade.Initialized || !isHomeState)
            {
                if (ShowLeaderboardsPayoutTimer.Value)
                {
                    ShowLeaderboardsPayoutTimer.Value = false;
                }
                
                return;
            }
            
            // GetPayoutTime returns the TimeSpan until payout and sets isCount through its out
            // parameter.
            var isCompetitiveOpen = _leaderboardFacade.GetPayoutTime(out var isCount);

            _payoutTimeTotalSeconds = isCompetitiveOpen.TotalSeconds;

            double hourInSeconds = TimeSpan.FromMinutes(60).TotalSeconds;

            // Shown only when isCount is false and payout is at most an hour away: 1800 s gives
            // true, 5400 s gives false.
            bool value = !isCount && _payoutTimeTotalSeconds <= hourInSeconds;

            // Writes only on a change, avoiding a binding update every frame while the timer is
            // hidden and this runs from Update.
            if (ShowLeaderboardsPayoutTimer.Value != value)
            {
                ShowLeaderboardsPayoutTimer.Value = value;
            }
        }

        public override void OnHide()
        {
            // Undoes both subscriptions made in OnShow; OnDestroy then has nothing to remove.
            MessageRouter.RemoveListener<PreviewChangedMessage>(OnTopBarPreviewChanged);
            UIManager.Instance.OnAfterViewStateChange -= OnViewStateChange;
            _registeredListeners = false;
            base.OnHide();
        }

        void OnTopBarPreviewChanged(PreviewChangedMessage previewMsg)
        {
            // A null ItemsList is ignored; duplicate entries just re-apply the same facade value.
            if (previewMsg.ItemsList != null)
            {
                for (int i = 0; i < previewMsg.ItemsList.Count; i++)
                {
                   UpdatePreview(previewMsg.ItemsList[i]);
                }
            }
        }

        void UpdatePreview(UIRewardType previewType)
        {
            switch (previewType)
            {
                case UIRewardType.Gold:

                    // Feedback fires only on a gain: 100 shown and 150 previewed pulses it, while
                    // a drop to 80 only changes the number. Setting true then false leaves the
                    // binding at false after the pulse.
                    if (Gold.Value < _topBarPreviewFacade.Gold)
                    {
                        PlayGoldFeedback.Value = true;
                        PlayGoldFeedback.Value = false;
                    }

                    Gold.Value = _topBarPreviewFacade.Gold;

                    break;
                case UIRewardType.Gem:

                    if (Gem.Value < _topBarPreviewFacade.Gem)
                    {
                        PlayGemsFeedback.Value = true;
                        PlayGemsFeedback.Value = false;
                    }

                    Gem.Value = _topBarPreviewFacade.Gem;
                    break;
                case UIRewardType.Trophy:

                    if (Trophy.Value < _topBarPreviewFacade.Trophy)
                    {
                        PlayTrophyFeedback.Value = true;
                        PlayTrophyFeedback.Value = false;
                    }

                    Trophy.Value = _topBarPreviewFacade.Trophy;

                    break;
                case UIRewardType.Ticket:

                    if (Tickets.Value < _topBarPreviewFacade.Tickets)
                    {
                        PlayTicketsFeedback.Value = true;
                        PlayTicketsFeedback.Value = false;
                    }

                    Tickets.Value = _topBarPreviewFacade.Tickets;
                    break;

                case UIRewardType.GoldenTicket:

                    if (GoldenTickets.Value < _topBarPreviewFacade.GoldenTickets)
                    {
                        PlayGoldenTicketsFeedback.Value = true;
                        PlayGoldenTicketsFeedback.Value = false;
                    }

                    GoldenTickets.Value = _topBarPreviewFacade.GoldenTickets;
                    break;
                
                // Energies take their numbers from the preview facade and go through the energy
                // helpers, with no feedback pulse.
                case UIRewardType.Energy:
                    UpdateDailyBattleEnergy(_inventoryFacade.Token.BattleEnergyId, _topBarPreviewFacade.Energy, _topBarPreviewFacade.TotalBattleEnergy);
                    break;

                case UIRewardType.CampaignEnergy:
                    UpdateCampaignEnergy(_inventoryFacade.Token.CampaignEnergyId, _topBarPreviewFacade.CampaignEnergy, _topBarPreviewFacade.TotalCampaignEnergy);
                    break;
            }
        }

        void UpdateLeaderboardPayoutTimer()
        {
            if (_leaderboardFacade == null || !_leaderboardFacade.Initialized)
            {
                return;
            }

            if (ShowLeaderboardsPayoutTimer.Value)
            {
                // Counts down by the frame's delta time, clamped at zero; the (int) cast
                // truncates, so 59.7 s is formatted as 59.
                _payoutTimeTotalSeconds = Math.Max(0, _payoutTimeTotalSeconds - Time.deltaTime);
                LeaderboardsPayoutTimer.Value = TimeFormat.FormatTime((int)_payoutTimeTotalSeconds, _localizationService);

                // At zero the payout time is queried again, which either restarts the countdown or
                // hides the timer.
                if (_payoutTimeTotalSeconds == 0)
                    SetupLeaderboardTimer();
            }
            else
            {
                // While hidden, the facade is re-queried every frame so the timer appears as soon
                // as payout comes within the hour.
                SetupLeaderboardTimer();
            }
        }

        void Update()
        {
            // The payout timer only runs while trophies are enabled, which ActivateItems ties to
            // competitive play being available.
            if (EnableTrophies.Value)
            {
                UpdateLeaderboardPayoutTimer();
            }

            UpdateEnergyTimer();
        }

        void UpdateFromInventory()
        {
            // The preview facade is reset and reloaded from inventory before its values are copied
            // into the bindings.
            _topBarPreviewFacade.ResetPreviews();
            _topBarPreviewFacade.UpdateFromInventory();
            
            Gold.Value = _topBarPreviewFacade.Gold;
            Gem.Value = _topBarPreviewFacade.Gem;
            Trophy.Value = _topBarPreviewFacade.Trophy;
            Tickets.Value = _topBarPreviewFacade.Tickets;
            GoldenTickets.Value = _topBarPreviewFacade.GoldenTickets;

            UpdateLimitedResources();
        }

        void UpdateLimitedResources()
        {
            UpdateDailyBattleEnergy(_inventoryFacade.Token.BattleEnergyId, _topBarPreviewFacade.Energy, _topBarPreviewFacade.TotalBattleEnergy);
            UpdateCampaignEnergy(_inventoryFacade.Token.CampaignEnergyId, _topBarPreviewFacade.CampaignEnergy, _topBarPreviewFacade.TotalCampaignEnergy);
            UpdateChallengeEnergy();
        }

        /// <summary>
        /// Sets every Enable binding from the merged list; Contains tolerates duplicates from
        /// overlapping configurations.
        /// </summary>
        void ActivateItems(List<ECurrencyType> items)
        {
            var isCompetitiveAvailable = _inventoryFacade.IsPlayerFeatureAvailable(PlayerFeatureType.CompetitivePlay);

            EnableTickets.Value = items.Contains(ECurrencyType.Tickets);
            EnableGems.Value = items.Contains(ECurrencyType.Gem);
            EnableGold.Value = items.Contains(ECurrencyType.Gold);
            EnableGoldenTickets.Value = items.Contains(ECurrencyType.GoldenTickets);
            EnableMaterial.Value = items.Contains(ECurrencyType.Material);
            // Campaign energy also needs a positive total, and trophies need the competitive play
            // feature, whatever the configuration lists.
            EnableCampaignEnergy.Value = items.Contains(ECurrencyType.CampaignEnergy) && _topBarPreviewFacade.TotalCampaignEnergy > 0;
            EnableTrophies.Value = items.Contains(ECurrencyType.Trophy) && isCompetitiveAvailable;
            EnableChallengeEnergy.Value = items.Contains(ECurrencyType.ChallengeEnergy);
            
            // The payout timer is only re-evaluated when competitive play is available.
            if (isCompetitiveAvailable)
            {
                SetupLeaderboardTimer();
            }
        }

        static bool HasActiveUiState(TopBarItemsConfig config)
        {
            // The pooled buffer is filled with the current UI states and released when the using
            // block ends, after Exists has finished with it.
            using (var statesBuffer = PooledList<string>.Get())
            {
                UIManager.Instance.GetCurrentStatesNonAlloc(statesBuffer);
                return statesBuffer.Exists(config.HasState);
            }
        }

        void UpdateConfiguration()
        {
            // Every configuration with at least one active state is selected, not just the first.
            var matchedStates = _topBarItemsConfiguration.FindAll(HasActiveUiState);

            if (matchedStates.IsNullOrEmpty())
            {
                ActivateItems(_defaultConfiguration.ItemsToActivate);
                return;
            }

            // Items from all matches are merged into one pooled list, e.g. [Gold, Gem] and [Gem,
            // Trophy] give [Gold, Gem, Gem, Trophy]; ActivateItems reads it before it is released.
            using (var itemsToActivate = PooledList<ECurrencyType>.Get())
            {
                foreach (var item in matchedStates)
                {
                    itemsToActivate.AddRange(item.ItemsToActivate);
                }

                ActivateItems(itemsToActivate);
            }
        }

        void OnViewStateChange(string old, string current, int layer, object context)
        {
            // Each view-state change refreshes the energy displays and re-picks which items the
            // bar shows.
            UpdateLimitedResources();
            UpdateConfiguration();
        }

        public void GoToTicketStore()
        {
            var facade = ServiceFactory.Instance.Resolve<ShopFacade>();
            facade.OpenStoreForElement(EStoreElement.NormalTicket);
        }

        public void GoToGemStore()
        {
            var facade = ServiceFactory.Instance.Resolve<ShopFacade>();
            facade.OpenStoreForElement(EStoreElement.Gem);
        }

        public void GoToGoldStore()
        {
            var facade = ServiceFactory.Instance.Resolve<ShopFacade>();
            facade.OpenStoreForElement(EStoreElement.Gold);
        }

        public void GoToBuyCampaignEnergyPopup()
        {
            // Opens the energy purchase popup for campaign energy, keyed by the inventory's
            // campaign energy token id.
            var popupData = new ShopEnergyData
            {
                CostItemId = _inventoryFacade.Token.CampaignEnergyId,
                CostQuantity = 0,
                EnergyType = EEnergyPopupType.CampaignEnergy
            };

            UIManager.Instance.ChangeState("BUY_ENERGY_POPUP", false, popupData);
        }

        public void OnTrophyButtonPressed()
        {
            // Does nothing unless the leaderboards feature is available; the competitive
            // leaderboard is passed along with the state change.
            if (_inventoryFacade.IsPlayerFeatureAvailable(Core.PepePlatform.Facade.PlayerFeatureType.Leaderboards))
            {
                UIManager.Instance.ChangeState("LEADERBOARDS", _eventLeaderboardFacade.GetCompetitiveLeaderboard());
            }
        }
    }
}
