/*
 * Controls the shared back, close and home buttons and the notification badge. On show it resolves
 * services once and computes the button visibility. It recomputes that visibility after every UI
 * view state change. When _showNotifications is set, it also recomputes the badge count on
 * inventory, daily goal, quest and event quest messages. OnHide removes exactly the subscriptions
 * made in OnShow, using the same flag. The two button handlers end store link sessions and
 * navigate to the home, city builder or crates popup states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI {
    public class ButtonBackCloseViewModel : ViewModel {
        /// <summary>
        /// Read in both OnShow and OnHide to decide whether the notification listeners are added
        /// and removed.
        /// </summary>
        [SerializeField] [UsedImplicitly] private bool _showNotifications;

        public PropertyBinding<bool> CloseButtonBinding;
        public PropertyBinding<bool> TutorialBackFromEvo;
        public PropertyBinding<bool> IsHomeEnabled;
        public PropertyBinding<bool> ActivateLeftDefender;
        public PropertyBinding<bool> ActivateClose;
        public PropertyBinding<IEnumerable<string>> Notification;
        public PropertyBinding<bool> ShowHomeIcon;

        private UiFlowFacade _uiFacade;
        private StoreLinkFacade _storeLink;
        private PepeStateManager _stateManager;
        private bool _initialized;

        public override void OnShow() {
            // Runs before base.OnShow so that the checks below already have their services. The
            // _initialized guard resolves them only once across shows.
            Initialize();
            base.OnShow();

            CheckBackButtonBehavior();

            CheckCloseButtonBehavior();

            if (_showNotifications) {
                CheckNotifications();
                MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
                MessageRouter.AddListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
                MessageRouter.AddListener<QuestsUpdatedMessage>(OnDailyGoalsUpdated);
                MessageRouter.AddListener<EventQuestsUpdatedMessage>(OnDailyGoalsUpdated);
            }

            // Added on every show and removed in OnHide, so the button state follows navigation
            // while the view is visible.
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;

            // Home is disabled while the game is in the pranking state.
            IsHomeEnabled.Value = _stateManager.CurrentState != GameState.Pranking;
            
            // Also decides where BtnClose navigates.
            ShowHomeIcon.Value = _uiFacade.GetLastHomeWorldState() == UIManagerStates.HOME;
        }

        private void Initialize() {
            if (!_initialized) {
                _initialized = true;
                _uiFacade = ServiceFactory.Instance.Resolve<UiFlowFacade>();
                _storeLink = ServiceFactory.Instance.Resolve<StoreLinkFacade>();
                _stateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
            }
        }

        public override void OnHide() {
            if (_showNotifications) {
                MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
                MessageRouter.RemoveListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
                MessageRouter.RemoveListener<QuestsUpdatedMessage>(OnDailyGoalsUpdated);
                MessageRouter.RemoveListener<EventQuestsUpdatedMessage>(OnDailyGoalsUpdated);
            }

            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
            base.OnHide();
        }

        private void OnAfterViewStateChange(string old, string current, int layer, object context) {
            CheckBackButtonBehavior();
            CheckCloseButtonBehavior();
        }

        private void CheckCloseButtonBehavior() {
            // Takes the earliest SET_DEFENDERS entry by Order in the first history list. Close is
            // shown when there is no such entry or its Order is 1 or more, and the store link does
            // not ask to hide home. An entry at Order 0 hides it.
            var setDefendersHistory = _uiFacade.History[0]
                .OrderBy(i => i.Order)
                .FirstOrDefault(i => i.State.Contains(UIManagerStates.SET_DEFENDERS));
            ActivateClose.Value = ((setDefendersHistory == null || setDefendersHistory.Order >= 1) && !_storeLink.ShouldHideHomeButton());
        }

        private void CheckBackButtonBehavior() {
            // The defender back button appears on the set defenders screen during the end-match
            // flow, or whenever a store link session is running.
            bool isSetDefendersClone = _uiFacade.UiState == UiStateHelper.EndMatch && UIManagerUtils.IsAtUIState(UIManagerStates.SET_DEFENDERS);
            ActivateLeftDefender.Value = isSetDefendersClone || _storeLink.IsRunning();
        }

        private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj) {
            CheckNotifications(obj.Items);
        }

        /// <summary>
        /// The optional parameter lets one handler serve three different message types.
        /// </summary>
        private void OnDailyGoalsUpdated(object obj = null) {
            CheckNotifications();
        }

        private void CheckNotifications(List<PlayerItem> items = null) {
            // Only these item types affect badges, so an inventory message without any of them
            // skips the recount. A null list, as from goal updates or the show path, always
            // recounts.
            var validTypes = new List<EPlayerItemType> {
                EPlayerItemType.Token,
                EPlayerItemType.Material,
                EPlayerItemType.Currency,
                EPlayerItemType.CharacterPiece
            };
            if (items != null && !items.Any(i => validTypes.Contains(i.Type))) {
                return;
            }

            NotificationBadgeManager notificationBadgebadgeManager = NotificationBadgeManager.Instance;

            // The badge count of the topmost screen is subtracted from the total. For example,
            // with a root count of 7 and a shop count of 3 while the shop is on top, the badge
            // shows 4.
            int ignoreCount = 0;
            if (UIManager.Instance.CurrentStates.Count > 0) {
                string currentScreen = UIManager.Instance.CurrentStates.Last();
                switch (currentScreen) {
                    case UIManagerStates.GACHA:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<GachasNotificationBadgeNode>();
                        break;
                    case UIManagerStates.SHOP:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<ShopNotificationBadgeNode>();
                        break;
                    case UIManagerStates.COLLECTION:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<CollectionNotificationBadgeNode>();
                        break;
                    case UIManagerStates.DAILY_GOALS:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<DailyGoalsNotificationBadgeNode>();
                        break;
                    case UIManagerStates.ACHIEVEMENTS:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<QuestsNotificationBadgeNode>();
                        break;
                    case UIManagerStates.EVENT_QUESTS:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<EventQuestsNotificationBadgeNode>();
                        break;
                    case UIManagerStates.BATTLE_LOG:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<DefenseLogNotificationBadgeNode>();
                        break;
                    case UIManagerStates.PRIZE_BATTLE:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<BattleModesNotificationBadgeNode>();
                        break;
                    case UIManagerStates.PRIZE_CRATE:
                    // Both states subtract the bank manager badge.
                    case UIManagerStates.BANK_MANAGER_POPUP:
                        ignoreCount = notificationBadgebadgeManager.GetNotificationValue<BankManagerNotificationBadgeNode>();
                        break;
                }
            }

            var totalCount = notificationBadgebadgeManager.GetNotificationValue<RootNotificationBadgeNode>();

            Notification.Value = InGameNotificationUtils.Format((totalCount - ignoreCount));
        }

        /// <summary>
        /// Ends any running store session and clears the UI flow state before leaving for home or
        /// the city builder, as ShowHomeIcon selects.
        /// </summary>
        public void BtnClose() {
            if (_storeLink.IsRunning()) {
                _storeLink.CleanSession();
            }
            
            _uiFacade.UiState = UiStateHelper.None;
            
            UIManager.Instance.ChangeState(ShowHomeIcon.Value ? UIManagerStates.HOME : UIManagerStates.CITY_BUILDER);
        }

        public void BtnBackDefender() {
            // Outside pranking, exiting the store session handles navigation itself, and if
            // ExitStoreSession returns false the city builder is opened instead. Either way the
            // method stops here. While pranking, the session is ended only when not on the set
            // defenders screen, and the end-match check still runs.
            if (_storeLink.IsRunning()) {
                if (_stateManager.CurrentState != GameState.Pranking) {
                    if (!_storeLink.ExitStoreSession()) {
                        UIManager.Instance.ChangeState(UIManagerStates.CITY_BUILDER);
                    }

                    return;
                }

                if (!UIManagerUtils.IsAtUIState(UIManagerStates.SET_DEFENDERS)) {
                    _storeLink.ExitStoreSession();
                }
            }

            if (_uiFacade.UiState == UiStateHelper.EndMatch && UIManagerUtils.IsAtUIState(UIManagerStates.SET_DEFENDERS)) {
                // The default layer is disabled before changing to the crates popup during the
                // end-match flow.
                UIManager.Instance.DisableLayer((int)eLayers.DEFAULT);
                UIManager.Instance.ChangeState(UIManagerStates.CRATES_POPUP);
            }
        }
    }
}
