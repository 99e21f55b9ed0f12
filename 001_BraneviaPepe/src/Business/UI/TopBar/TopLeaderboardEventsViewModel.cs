/*
 * Drives the top-bar leaderboard button, which stays off until the competitive-play feature is
 * available and the tutorial is completed. It then picks one leaderboard to show (a claimable
 * event, the first unseen event, the first listed event, or the competitive leaderboard) and maps
 * its state to a button state, notification badge, glow and countdown. OnEnable resolves the
 * facades once and checks both gates. If either gate is missing, OnFeatureUnlocked and
 * OnTutorialFinished wait for the other and call InitializeButton once both hold. SetupButton is
 * the single refresh path, re-run on claims, event list changes, UI state changes, tab messages,
 * clock callbacks and the leaderboard facade becoming ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.UI.EventLeaderboard.Messages;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.TopBar
{
    public class TopLeaderboardEventsViewModel : ViewModel
    {
        /// <summary>
        /// Handed to AutomaticClockHelper together with SetupButton; this class never writes it
        /// directly.
        /// </summary>
        public PropertyBinding<string> EventTimer;
        public PropertyBinding<string> PlayerLeague;
        public PropertyBinding<bool> Enabled;
        public PropertyBinding<bool> NewEventGlow;
        public PropertyBinding<bool> GotLeagueInfo;
        public PropertyBinding<EButtonStates> ButtonState;
        /// <summary>
        /// Null means no badge; otherwise it holds the strings from InGameNotificationUtils for a
        /// count of 1.
        /// </summary>
        public PropertyBinding<IEnumerable<string>> Notification;

        private EventLeaderboardFacade _eventLeaderboardFacade;
        private LeaderboardFacade _competitiveLeaderboardFacade;
        /// <summary>
        /// Reused buffer filled by GetEventLeaderboards; the selection logic treats only entries
        /// from index 1 onward as events.
        /// </summary>
        private List<EventLeaderboardInfo> _eventLeaderboards;
        /// <summary>
        /// The leaderboard currently shown, also passed as context when the button is clicked; null
        /// until the first SetupButton.
        /// </summary>
        private EventLeaderboardInfo _eventLeaderboardInfo;
        /// <summary>
        /// Makes the list, clock and facade setup in OnEnable run only once across enable/disable
        /// cycles.
        /// </summary>
        private bool _initialized;
        private bool _hasCompetitivePlay;
        private bool _tutorialFinished;
        /// <summary>
        /// Until this is true, SetupButton stops early for the competitive leaderboard, so no
        /// league rank is requested.
        /// </summary>
        private bool _leaderboardFacadeReady;
        private AutomaticClockHelper _clock;

        /// <summary>
        /// SetupButton resets to Active on every refresh. NewEvent covers the Started and Created
        /// states, and Claim covers claimable events.
        /// </summary>
        public enum EButtonStates {
            Active,
            NewEvent,
            Claim
        }

        /// <summary>
        /// Other unlocked features are ignored. When the tutorial gate already holds, this finishes
        /// setup and drops both gate listeners, so the button initializes once from messages.
        /// </summary>
        private void OnFeatureUnlocked(FeatureUnlockedMessage msg)
        {
            if (msg.Feature != EPlayerItemType.CompetitivePlayUnlocker) return;
            _hasCompetitivePlay = true;

            if (_tutorialFinished)
            {
                InitializeButton();
                MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
                MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
            }
        }

        /// <summary>
        /// Mirror of OnFeatureUnlocked: whichever of the two messages arrives last triggers
        /// InitializeButton.
        /// </summary>
        private void OnTutorialFinished(TutorialFinishedMessage msg)
        {
            _tutorialFinished = true;

            if (_hasCompetitivePlay)
            {
                InitializeButton();
                MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
                MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
            }
        }

        private bool HasCompetitivePlay()
        {
            return ServiceFactory.Instance.Resolve<InventoryFacade>()
                .IsPlayerFeatureAvailable(PlayerFeatureType.CompetitivePlay);
        }

        /// <summary>
        /// Enables the button, subscribes to claims and tab messages, then refreshes at once so the
        /// first state shows without waiting for an event.
        /// </summary>
        private void InitializeButton()
        {
            Enabled.Value = true;
            _eventLeaderboardFacade.OnAfterEventClaimed += OnAfterEventClaim;
            MessageRouter.AddListener<EventLeaderboardTabMessage>(OnLeaderboardOpened);
            SetupButton();
        }

        /// <summary>
        /// Both gates are re-read on every enable, so a feature unlock or tutorial completion that
        /// happened while disabled is picked up here.
        /// </summary>
        private void OnEnable()
        {
            if (!_initialized)
            {
                GotLeagueInfo.Value = false;
                _eventLeaderboards = new List<EventLeaderboardInfo>();
                _clock = new AutomaticClockHelper(EventTimer, SetupButton);

                _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
                _competitiveLeaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();

                // If the facade is already initialized, no callback is needed. Otherwise
                // OnLeaderboardFacadeReady sets the flag and refreshes later.
                if (_competitiveLeaderboardFacade.Initialized)
                {
                    _leaderboardFacadeReady = true;    
                }
                else
                {
                    _competitiveLeaderboardFacade.LeaderboardReadyCallback += OnLeaderboardFacadeReady;
                }
                
                _initialized = true;
            }

            _hasCompetitivePlay = HasCompetitivePlay();
            _tutorialFinished = ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted();

            // A listener is added only for a gate that is still missing; the message handlers
            // remove them once both gates hold.
            if (!_hasCompetitivePlay)
            {
                MessageRouter.AddListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
            }

            if (!_tutorialFinished)
            {
                MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinished);
            }

            // With a gate missing, none of the refresh subscriptions below are made and Enabled is
            // not set here.
            if (!_tutorialFinished || !_hasCompetitivePlay)
            {
                return;
            }

            PepeUIManager.Instance.OnAfterViewStateChange += HandleAfterViewStateChange;
            MessageRouter.AddListener<EventLeaderboardTabMessage>(OnEventLeaderboardTabMessage);
            _eventLeaderboardFacade.AddEventListChangedListener(SetupButton);

            InitializeButton();
        }


        /// <summary>
        /// Undoes the subscriptions from the enabled path. The gate listeners stay until OnDestroy
        /// or until both gates hold, so unlock messages are still heard while disabled.
        /// </summary>
        private void OnDisable()
        {
            _eventLeaderboardFacade.OnAfterEventClaimed -= OnAfterEventClaim;
            _eventLeaderboardFacade.RemoveEventListChangedListener(SetupButton);
            PepeUIManager.Instance.OnAfterViewStateChange -= HandleAfterViewStateChange;
            MessageRouter.RemoveListener<EventLeaderboardTabMessage>(OnLeaderboardOpened);
        }
        
        private void HandleAfterViewStateChange(string previousState, string currentState, int layer, object context) {
            SetupButton();
        }

        /// <summary>
        /// The clock created in the one-time setup is disposed only here, not on disable.
        /// </summary>
        private void OnDestroy()
        {
            MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
            MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
            MessageRouter.RemoveListener<EventLeaderboardTabMessage>(OnEventLeaderboardTabMessage);
            _clock.Dispose();
        }

        /// <summary>
        /// Get button to display based on priority order
        /// </summary>
        private void GetEventAndStateToDisplay()
        {
            // Fills the reused list again on every refresh, so the choice always reflects the
            // facade's current events.
            _eventLeaderboardFacade.GetEventLeaderboards(_eventLeaderboards, true);
            
            // Return Competitive if there is no event on sight
            if (_eventLeaderboards.Count <= 1)
            {
                _eventLeaderboardInfo = _eventLeaderboardFacade.GetCompetitiveLeaderboard();
                return;
            }
            
            // States are refreshed for every candidate first, so the state checks below read
            // current values rather than stale ones.
            for (var i = 1; i < _eventLeaderboards.Count; i++)
            {
                _eventLeaderboards[i].GetRemainingTimeAndRefreshState();
            }

            // If the next event is past its end, use the competitive leaderboard
            if (_eventLeaderboards[1].State > EEventLeaderboardState.Ended)
            {
                _eventLeaderboardInfo = _eventLeaderboardFacade.GetCompetitiveLeaderboard();
                return;
            }
            
            // Check if player has event to claim
            if (_eventLeaderboards[1].State == EEventLeaderboardState.Claim)
            {
                _eventLeaderboardInfo = _eventLeaderboards[1];
                return;
            }

            // Check if there is any new event (not seen)
            for (var i = 1; i < _eventLeaderboards.Count; i++)
            {
                if (_eventLeaderboardFacade.IsNewEventForPlayer(_eventLeaderboards[i]))
                {
                    _eventLeaderboardInfo = _eventLeaderboards[i];
                    return;
                }
            }

            // Fallback when nothing is claimable or new: the first listed event.
            _eventLeaderboardInfo = _eventLeaderboards[1];
        }

        /// <summary>
        /// Setup button
        /// </summary>
        private void SetupButton()
        {
            // Notification and ButtonState are reset on every call. A leaderboard whose state
            // matches neither branch below therefore shows Active with no badge.
            GetEventAndStateToDisplay();
            Notification.Value = null;
            ButtonState.Value = EButtonStates.Active;

            if (_eventLeaderboardInfo != null)
            {
                // Reading the remaining time also refreshes the state, so the state checks below
                // see the current value.
                _clock.SetRemainingTime(_eventLeaderboardInfo.GetRemainingTimeAndRefreshState());
                _clock.Start();
            }
            else
            {
                // With no leaderboard chosen, the button keeps Active with no badge and the clock
                // is left as it was.
                return;
            }

            if (_eventLeaderboardInfo.IsCompetitive)
            {
                // This early return also skips the claim/new branches. OnLeaderboardFacadeReady
                // calls SetupButton again once the facade is ready.
                if (!_leaderboardFacadeReady)
                {
                    return;
                }
                // The league name arrives asynchronously in OnGetLeagueRankInfo; the state checks
                // below run without waiting for it.
                _competitiveLeaderboardFacade.GetLeagueRankInfo(null, OnGetLeagueRankInfo);
            }

            if (_eventLeaderboardInfo.State == EEventLeaderboardState.Claim)
            {
                // The countdown that was just started is stopped while a reward is claimable.
                _clock.Stop();

                if (ButtonState.Value != EButtonStates.Claim)
                {
                    ButtonState.Value = EButtonStates.Claim;
                }
                Notification.Value = InGameNotificationUtils.FormatClaimable(1);
            }
            else if (_eventLeaderboardInfo.State == EEventLeaderboardState.Started ||
                     _eventLeaderboardInfo.State == EEventLeaderboardState.Created)
            {
                // NewEventGlow is changed only in this branch, so in the Claim or Active cases it
                // keeps its previous value.
                if (ButtonState.Value != EButtonStates.NewEvent)
                {
                    ButtonState.Value = EButtonStates.NewEvent;
                }
                if (_eventLeaderboardFacade.IsNewEventForPlayer(_eventLeaderboardInfo))
                {
                    if (!NewEventGlow.Value)
                    {
                        NewEventGlow.Value = true;
                    }
                    Notification.Value = InGameNotificationUtils.FormatSingle(1);
                }
                else
                {
                    NewEventGlow.Value = false;
                    Notification.Value = null;
                }
            }
        }

        /// <summary>
        /// Called when used taps on the UI button
        /// </summary>
        public void OnClick()
        {
            // Passes the chosen leaderboard as the state context; this is null if SetupButton
            // never found one.
            PepeUIManager.Instance.ChangeState(PepeUIManager.LEADERBOARDS, _eventLeaderboardInfo);
        }

        /// <summary>
        /// Refreshes the button when the leaderboard tab changes
        /// </summary>
        /// <param name="msg"></param>
        private void OnLeaderboardOpened(EventLeaderboardTabMessage msg)
        {
            SetupButton();
        }

        #region Callbacks

        private void OnLeaderboardFacadeReady()
        {
            // Refreshes right away so a competitive leaderboard that was skipped earlier can now
            // request league info.
            _leaderboardFacadeReady = true;
            SetupButton();
        }
        
        /// <summary>
        /// Called when user got rankInfo and return to score display
        /// </summary>
        /// <param name="leaderboardRankingInfo"></param>
        private void OnGetLeagueRankInfo(LeaderboardRankingInfo leaderboardRankingInfo)
        {
            // Resolves the league by the returned index and shows its localized name.
            // GotLeagueInfo is set false only in the one-time setup, so it stays true after the
            // first result.
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            GotLeagueInfo.Value = true;
            PlayerLeague.Value =
                localizationService.Localize(_competitiveLeaderboardFacade
                    .GetLeagueByIndex(leaderboardRankingInfo.LeagueIndex)
                    .LeagueNameLocalizationKey);
        }

        private void OnAfterEventClaim()
        {
            SetupButton();
        }

        private void OnEventLeaderboardTabMessage(EventLeaderboardTabMessage message)
        {
            SetupButton();
        }

        #endregion
    }
}
