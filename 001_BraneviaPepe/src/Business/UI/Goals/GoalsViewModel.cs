/*
 * Runs the screen that lists daily goals, achievements or event quests, choosing by the current UI
 * state. On show it reads the facade's cached lists and binds them. Once the on-rails tutorial is
 * completed, it also requests fresh data for the current screen, and every response rebuilds the
 * sources and bindings from the cache. While shown, Update requests event quests again every 300
 * seconds, and a claim-finished message from a card triggers a forced reload. Event quests are
 * flattened into rows: a ribbon per event followed by its quest cards.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;
using UnityEngine;
using EventQuestItemList = System.Collections.Generic.List<Branevia.Pepe.Business.UI.Goals.EventQuestItemViewModelData>;

namespace Branevia.Pepe.Business.UI.Goals
{
    public class GoalsViewModel : BaseGoalsAchievementViewModel
    {
        public PropertyBinding<bool> IsTutorialGoalHeaderVisible;
        public PropertyBinding<bool> IsGoalHeaderVisible;
        public PropertyBinding<bool> IsAchievements;
        public PropertyBinding<bool> IsDailyGoals;
        public PropertyBinding<bool> IsEventQuests;
        public PropertyBinding<bool> IsEventQuestsEmpty;
        /// <summary>
        /// True while the facade reports that the first request for the current screen's list has
        /// not finished.
        /// </summary>
        public PropertyBinding<bool> IsLoadingFirstTimeData;
        public PropertyBinding<List<DailyGoalOrQuestInfo>> GoalsList;
        public PropertyBinding<List<DailyGoalOrQuestInfo>> AchievementsList;
        public PropertyBinding<EventQuestItemList> EventQuestsList;
        public PropertyBinding<string> Title;

        private List<DailyGoalOrQuestInfo> _goalsDataSource;
        private List<DailyGoalOrQuestInfo> _questsDataSource;
        private List<EventQuestInfo> _eventQuestDataSource;
        private List<EventQuestInfo> _eventQuestsViewData;
        /// <summary>
        /// Kept as one instance that is cleared and refilled on each UpdateDataSource; the same
        /// instance is assigned to EventQuestsList.
        /// </summary>
        private readonly List<EventQuestItemViewModelData> _eventQuestItemsList = new List<EventQuestItemViewModelData>();
        /// <summary>
        /// Set on show and after an animator change. UpdateDataSource passes it to the facade and
        /// then clears it, so only the first read after those events asks for ordered lists.
        /// </summary>
        private bool _orderDailyGoalsOrQuests;

        /// <summary>
        /// Interval in seconds for the periodic event quest refresh, measured against
        /// Time.realtimeSinceStartup.
        /// </summary>
        private const float _secondsBetweenRefreshes = 300f;
        private float _timeToRefreshEventQuests;
        private bool _enableEventQuestsRefresh;

        private const string _dailyScreenHeaderLocKey = "daily_screen_header";
        private const string _questsHeaderLocKey = "achievements_header";

        private Gameplay.TutorialV2.TutorialFacade _tutorialFacade;

        /// <summary>
        /// Checks only the first-request flag that belongs to the current screen; on any other
        /// screen it is false.
        /// </summary>
        private bool _isFirstTimeRunningGetList
        {
            get
            {
                DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
                return (_isAtAchievementsUIState && dailyGoalsAndQuestsFacade.IsFirstTimeRunningGetQuests) ||
                       (_isAtDailyGoalsUIState && dailyGoalsAndQuestsFacade.IsFirstTimeRunningGetDailyGoals) ||
                       (_isAtEventQuestsUIState && dailyGoalsAndQuestsFacade.IsFirstTimeRunningGetEventQuests);
            }
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_tutorialFacade == null)
            {
                _tutorialFacade = ServiceFactory.Instance.Resolve<Gameplay.TutorialV2.TutorialFacade>();
            }

            _enableEventQuestsRefresh = true;
            // The first periodic event quest request comes 300 seconds after the screen opens.
            _timeToRefreshEventQuests = Time.realtimeSinceStartup + _secondsBetweenRefreshes;
            
            _orderDailyGoalsOrQuests = true;
            LoadDailyQuestsOrQuests();
            // Paired with RemoveListener in OnHide, so claim-finished messages are handled only
            // while the screen is shown.
            Branevia.Messaging.MessageRouter.AddListener<ClaimGoalOrAchivementFinishTransitionMessage>(OnClaimGoalOrAchivementFinishTransition);
        }

        public override void OnHide()
        {
            _enableEventQuestsRefresh = false;
            GoalsList.Value = null;
            AchievementsList.Value = null;
            Branevia.Messaging.MessageRouter.RemoveListener<ClaimGoalOrAchivementFinishTransitionMessage>(OnClaimGoalOrAchivementFinishTransition);
            base.OnHide();
        }

        /// <summary>
        /// Once the deadline passes, GetEventQuests pushes it out by another 300 seconds, giving
        /// one unforced request per interval. This runs on every screen, not just the event quests
        /// one.
        /// </summary>
        private void Update()
        {
            if (!_enableEventQuestsRefresh || Time.realtimeSinceStartup < _timeToRefreshEventQuests)
                return;

            GetEventQuests(false);
        }
        
        /// <summary>
        /// After a card's claim transition, data is re-requested with no wait. On the event quests
        /// screen the rows are also rebuilt at once from the cache, since cards there may have been
        /// destroyed.
        /// </summary>
        private void OnClaimGoalOrAchivementFinishTransition(ClaimGoalOrAchivementFinishTransitionMessage obj)
        {
            if (_tutorialFacade.OnRailsTutorialCompleted)
            {
                GetDailyQuestsOrQuests(true);
            }
            
            if (!_isAtEventQuestsUIState)
                return;
            
            UpdateDataSource();
            UpdateBindings();
        }

        /// <summary>
        /// Animator callback; its arguments are unused. On any of the three list screens it reloads
        /// with ordering.
        /// </summary>
        public void AnimatorChangeDataDone(Animator parent, AnimatorStateInfo anim, int layer)
        {
            if (!_isAtAchievementsUIState && !_isAtDailyGoalsUIState && !_isAtEventQuestsUIState)
                return;

            _orderDailyGoalsOrQuests = true;
            LoadDailyQuestsOrQuests();
        }

        /// <summary>
        /// The cached data is bound right away, while the coroutine rebinds after a first-time
        /// request finishes. Fresh data is requested only after the on-rails tutorial, and its
        /// callback rebinds again.
        /// </summary>
        protected override void LoadDailyQuestsOrQuests(bool forceRequest = false)
        {
            if (_isFirstTimeRunningGetList)
            {
                StartCoroutine(WaitFirstGetQuestsRequestFinish());
            }

            UpdateDataSource();

            if (_tutorialFacade == null)
            {
                _tutorialFacade = ServiceFactory.Instance.Resolve<Gameplay.TutorialV2.TutorialFacade>();
            }
            
            if (_tutorialFacade.OnRailsTutorialCompleted)
            {
                GetDailyQuestsOrQuests(forceRequest);
            }

            UpdateBindings();
        }

        /// <summary>
        /// Polls once per frame until the first-time request for the current screen is done, then
        /// rebuilds from the cache once.
        /// </summary>
        private System.Collections.IEnumerator WaitFirstGetQuestsRequestFinish()
        {
            while (_isFirstTimeRunningGetList)
                yield return null;

            UpdateDataSource();
            UpdateBindings();
        }

        private void UpdateBindings()
        {
            bool isFirstTimeRunning = _isFirstTimeRunningGetList;
            IsLoadingFirstTimeData.Value = isFirstTimeRunning;
            
            SetHeaderVisibility();

            LocalizationService locService = ServiceFactory.Instance.Resolve<LocalizationService>();
            // The achievements header is used on the achievements screen; every other screen,
            // event quests included, gets the daily header.
            Title.Value = locService.Localize(_isAtAchievementsUIState ? _questsHeaderLocKey : _dailyScreenHeaderLocKey);
            
            // Claimed goals are filtered out of the goals list, while the achievements list is
            // bound as the cache returned it.
            GoalsList.Value = _goalsDataSource.FindAll(i => i.State != EGoalQuestState.Claimed);
            AchievementsList.Value = _questsDataSource;
            EventQuestsList.Value = _eventQuestItemsList;
            IsEventQuestsEmpty.Value = _eventQuestItemsList.Count == 0;
        }

        /// <summary>
        /// Each event is shown according to server time. Before ClaimDate, its Available, Claimable
        /// and Claiming quests are shown, or a completed card if there are none. From ClaimDate up
        /// to EndDate, only Claimable and Claiming quests are shown. From EndDate on, the event is
        /// skipped. For example, with ClaimDate 150 and EndDate 200, time 100 uses the first case,
        /// 170 the second, and 200 is skipped.
        /// </summary>
        private void GetEventQuestItems(EventQuestItemList eventQuestItemsList)
        {
            long serverTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
            
            foreach (EventQuestInfo eventQuestInfo in _eventQuestDataSource)
            {
                bool isBeforeQuestCompletedCard = serverTime < eventQuestInfo.ClaimDate;
                bool isDuringQuest = !isBeforeQuestCompletedCard && serverTime < eventQuestInfo.EndDate;
                
                // The pooled list is released at the end of the using block, after its cards have
                // been copied into the output by AddRange.
                using (var eventQuestCards = Branevia.Pepe.Battle.Common.PooledList<EventQuestItemViewModelData>.Get())
                {
                    if (isBeforeQuestCompletedCard)
                    {
                        // If it's before the Quest Completion Date, then we show the completed quest card
                        GetEventQuestCards(eventQuestInfo, eventQuestCards, true, true);
                    }
                    else if (isDuringQuest)
                    {
                        // If it's during the quest event, then we show cards of available quests (otherwise the ribbon and an empty state)
                        GetEventQuestCards(eventQuestInfo, eventQuestCards, false, false);
                    }
                    else
                    {
                        // If we are after the event end date, then the quest should not appar in UI
                        continue;
                    }
                    
                    // Only show Quest Name (ribbon), if there is at least one quest card to show
                    if(eventQuestCards.Count > 0)
                    {
                        // The ribbon row goes before its event's cards; its OnQuestUpdate lets the
                        // row trigger a full rebuild.
                        eventQuestItemsList.Add(new EventQuestItemViewModelData()
                        {
                            EventQuestInfo = eventQuestInfo,
                            ItemType = EventQuestItemViewModelData.ViewItemType.Ribbon,
                            Quest = null,
                            OnQuestUpdate = GetQuestsOrQuests_Callback
                        });

                        eventQuestItemsList.AddRange(eventQuestCards);
                    }
                }
            }
        }
        
        private bool CanShowQuest(DailyGoalOrQuestInfo eventQuestInfo, bool showAvailable)
        {
            // Because && binds tighter than ||, showAvailable gates only Available quests;
            // Claimable and Claiming quests are shown whenever they are non-null.
            return eventQuestInfo != null && (showAvailable && eventQuestInfo.State == EGoalQuestState.Available ||
                                            eventQuestInfo.State == EGoalQuestState.Claimable ||
                                            eventQuestInfo.State == EGoalQuestState.Claiming);
        }

        private void GetEventQuestCards(EventQuestInfo eventQuestInfo, EventQuestItemList list, bool showAvailable, bool showCompletedCard)
        {
            // The bonus quest comes first, followed by the related quests in their stored order.
            if (CanShowQuest(eventQuestInfo.BonusQuest, showAvailable))
            {
                list.Add(new EventQuestItemViewModelData()
                {
                    EventQuestInfo = eventQuestInfo,
                    ItemType = EventQuestItemViewModelData.ViewItemType.BonusQuest,
                    Quest = eventQuestInfo.BonusQuest
                });
            }

            foreach (DailyGoalOrQuestInfo dailyGoalOrQuestInfo in eventQuestInfo.RelatedQuests)
            {
                if (!CanShowQuest(dailyGoalOrQuestInfo, showAvailable))
                    continue;

                list.Add(new EventQuestItemViewModelData()
                {
                    EventQuestInfo = eventQuestInfo,
                    ItemType = EventQuestItemViewModelData.ViewItemType.NormalQuest,
                    Quest = dailyGoalOrQuestInfo
                });
            }

            // The list is a fresh pooled list for each event, so a count of zero means this event
            // has no shown quests.
            if (list.Count == 0 && showCompletedCard)
            {
                list.Add(new EventQuestItemViewModelData()
                {
                    EventQuestInfo = eventQuestInfo,
                    ItemType = EventQuestItemViewModelData.ViewItemType.CompletedQuest
                });
            }
        }

        private void SetHeaderVisibility()
        {
            DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            // An invalid header daily goal means the tutorial header replaces the normal one; both
            // headers appear only on the daily goals screen.
            bool hasTutotialGoal = !DailyGoalOrQuestInfo.IsValidDailyGoalOrQuest(dailyGoalsAndQuestsFacade.HeaderDailyGoal);

            IsAchievements.Value = _isAtAchievementsUIState;
            IsDailyGoals.Value = _isAtDailyGoalsUIState;
            IsEventQuests.Value = _isAtEventQuestsUIState;
            IsGoalHeaderVisible.Value = _isAtDailyGoalsUIState && !hasTutotialGoal;
            IsTutorialGoalHeaderVisible.Value = _isAtDailyGoalsUIState && hasTutotialGoal;
        }

        private void UpdateDataSource()
        {
            DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            _goalsDataSource = dailyGoalsAndQuestsFacade.GetNonHeaderDailyGoalsCached(_orderDailyGoalsOrQuests);
            _questsDataSource = dailyGoalsAndQuestsFacade.GetQuestsCached(_orderDailyGoalsOrQuests);
            // All three caches are read on every call, whichever screen is current, so the rows
            // stay current if the screen changes.
            _eventQuestDataSource = dailyGoalsAndQuestsFacade.GetEventQuestsCached(_orderDailyGoalsOrQuests);
            _eventQuestItemsList.Clear();
            GetEventQuestItems(_eventQuestItemsList);
            _orderDailyGoalsOrQuests = false;
        }

        private void GetDailyQuestsOrQuests(bool forceRequest = false)
        {
            if (_isAtAchievementsUIState)
            {
                GetQuests(forceRequest);
            }

            if (_isAtDailyGoalsUIState)
            {
                GetDailyQuests(forceRequest);
            }

            if (_isAtEventQuestsUIState)
            {
                GetEventQuests(forceRequest);
            }
        }

        private static int GetTimeToWaitBetweenRequests(bool forceRequest)
        {
            // Forced requests pass 0 as the facade's wait argument, and others pass 10.
            return forceRequest ? 0 : 10;
        }
        
        private void GetEventQuests(bool forceRequest)
        {
            // The deadline is reset when a request is sent, so forced and periodic requests both
            // postpone the next periodic one.
            _timeToRefreshEventQuests = Time.realtimeSinceStartup + _secondsBetweenRefreshes;
            DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            dailyGoalsAndQuestsFacade.GetEventQuestsRequest(GetTimeToWaitBetweenRequests(forceRequest), (questList) => GetQuestsOrQuests_Callback());
        }

        private void GetQuests(bool forceRequest)
        {
            DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            dailyGoalsAndQuestsFacade.GetQuestsRequest(GetTimeToWaitBetweenRequests(forceRequest), (questList) => GetQuestsOrQuests_Callback());
        }

        private void GetDailyQuests(bool forceRequest)
        {
            DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            dailyGoalsAndQuestsFacade.GetDailyQuestsRequest(GetTimeToWaitBetweenRequests(forceRequest), (GetDailyGoalsResult getDailyGoalsResult) => GetQuestsOrQuests_Callback());
        }

        /// <summary>
        /// Shared by all three requests; the response payload is ignored, and everything is read
        /// again from the facade caches.
        /// </summary>
        private void GetQuestsOrQuests_Callback()
        {
            UpdateDataSource();
            UpdateBindings();
        }
    }
}
