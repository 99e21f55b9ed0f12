/*
 * Keeps daily goals, regular quests and event quests in step with the backend and exposes their
 * cached lists, main HUD quest and claim actions to the rest of the game. The constructor resolves
 * the three quest services and subscribes to their update events, to task, gacha, match-end and
 * auto-win callbacks, and to inventory, level-up and crate messages. Most of these triggers force
 * an unthrottled refresh of all three categories. A successful claim reports the achievement,
 * notifies the tooltip provider and refreshes the other categories. A separate timer chain
 * schedules a local notification for each daily reset. Dispose must be called to undo every
 * subscription the constructor made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Branevia.Pepe.Business.UI.EndMatch;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.Gacha;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Messaging;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade {
    public class DailyGoalsAndQuestsFacade : IDisposable {
        private readonly GoalsAndQuestsTooltipProvider _tooltipProvider;
        /// <summary>
        /// Daily goals whose claim request is still in flight; ClaimGoal uses it to drop repeat
        /// claims of the same goal until the backend answers.
        /// </summary>
        private readonly HashSet<DailyGoalOrQuestInfo> _questsWaitingBackend = new HashSet<DailyGoalOrQuestInfo>();
        /// <summary>
        /// Set once a daily-missions notification is scheduled and cleared only by the coroutine
        /// when the reset time passes, so extra calls to ScheduleDailyMissionsNotification do
        /// nothing in between.
        /// </summary>
        private bool _dailyMissionsNotificationScheduled = false;
        
        private EndMatchService _endMatchService;
        private CharacterTaskSystem _taskSystem;
        private IGacha _gachaService;
        private BattleModeFacade _battleModeFacade;
        private IDailyGoalsService _dailyGoalsService;
        private IQuestService _questService;
        private BaseEventQuestService _eventQuestService;
        private GlobalTimeFacade _globalTimeFacade;
        private TutorialFacade _tutorialFacade;

        #region Services
        /// <summary>
        /// Each accessor below resolves its service on first read and caches it in the backing
        /// field; the constructor touches all of them, so later code can read the backing fields
        /// directly.
        /// </summary>
        private TutorialFacade TutorialFacade => _tutorialFacade ?? (_tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>());
        private GlobalTimeFacade GlobalTimeFacade => _globalTimeFacade ?? (_globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>());
        private IQuestService QuestsService => _questService ?? (_questService = ServiceFactory.Instance.Resolve<ClientServices>().Get<IQuestService>());
        private BaseEventQuestService EventQuestsService => _eventQuestService ?? (_eventQuestService = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseEventQuestService>());
        private IDailyGoalsService DailyGoalsService => _dailyGoalsService ?? (_dailyGoalsService = ServiceFactory.Instance.Resolve<ClientServices>().Get<IDailyGoalsService>());
        
        public List<DailyGoalOrQuestInfo> QuestsCached => QuestsService.QuestsCached;
        
        public DailyGoalOrQuestInfo GetMainHudQuest() {
            // Reads the backing fields directly, which the constructor has already filled. The
            // lowest MainHudPriority wins, and ties keep the earlier candidate: with event
            // priority 3, quest 1 and daily goal 1, the quest is returned because the daily goal
            // is not strictly lower.
            var mainHudQuest = _eventQuestService.MainHudQuest;
            
            var otherQuest = _questService.MainHudQuest;
            if (otherQuest != null && (mainHudQuest == null || otherQuest.MainHudPriority < mainHudQuest.MainHudPriority)) {
                mainHudQuest = otherQuest;
            }
            
            otherQuest = _dailyGoalsService.MainHudQuest;
            if (otherQuest != null && (mainHudQuest == null || otherQuest.MainHudPriority < mainHudQuest.MainHudPriority)) {
                mainHudQuest = otherQuest;
            }
            
            return mainHudQuest;
        }
        
        public List<DailyGoalOrQuestInfo> EventQuestItemsCached => EventQuestsService.QuestsCached;
        
        public List<DailyGoalOrQuestInfo> AllDailyGoalsCached => DailyGoalsService.AllDailyGoalsCached;
        public List<DailyGoalOrQuestInfo> NonHeaderDailyGoalsCached => DailyGoalsService.NonHeaderDailyGoalsCached;
        public DailyGoalOrQuestInfo HeaderDailyGoal => DailyGoalsService.HeaderDailyGoal;
        
        /// <summary>
        /// Seconds until the next daily reset as given by the global time facade; it is zero or
        /// negative once the reset timestamp has passed.
        /// </summary>
        public float TimeToResetDailyQuestsInSeconds => GlobalTimeFacade.GetDifferenceInSeconds(DailyGoalsService.NextResetDailyGoalsTimestamp);
        
        /// <summary>
        /// These flags null-check the resolved service and report false, rather than throwing, when
        /// a service lookup returned null.
        /// </summary>
        public bool IsFirstTimeRunningGetDailyGoals => DailyGoalsService != null && DailyGoalsService.IsFirstTimeRunningGetList;
        public bool IsFirstTimeRunningGetQuests => QuestsService != null && QuestsService.IsFirstTimeRunningGetList;
        public bool IsFirstTimeRunningGetEventQuests => EventQuestsService != null && EventQuestsService.IsFirstTimeRunningGetList;
        
        public bool IsRunningGetDailyGoals => DailyGoalsService != null && DailyGoalsService.IsRunningGetDailyGoalsOrQuests;
        public bool IsRunningGetQuests => QuestsService != null && QuestsService.IsRunningGetDailyGoalsOrQuests;
        
        private Coroutine _scheduleDailyMissionsNotificationCoroutine;
        #endregion
        
        #region Init
        public DailyGoalsAndQuestsFacade() {
            // This runs before the tooltip provider exists and fills _globalTimeFacade through
            // TimeToResetDailyQuestsInSeconds.
            ScheduleDailyMissionsNotification();

            // The provider gets the tutorial flag's value as it is now, plus ordered snapshots of
            // the lists. GetMainHudQuest is passed as a delegate, so it is evaluated whenever the
            // provider calls it.
            _tooltipProvider = new GoalsAndQuestsTooltipProvider(
                TutorialFacade.OnRailsTutorialCompleted,
                GetQuestsCached(true),
                GetNonHeaderDailyGoalsCached(true),
                GetEventQuestsQuests(true),
                GetMainHudQuest
            );
            
            DailyGoalsService.OnDailyGoalsUpdated += OnDailyGoalsUpdated;
            QuestsService.OnQuestsUpdated += OnQuestsUpdated;
            EventQuestsService.OnEventQuestsUpdated += OnEventQuestsUpdated;
            
            _taskSystem = ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
            // Starting or claiming a character task can change quest progress, so both callbacks
            // trigger an unthrottled refresh of every category.
            _taskSystem.OnTaskStartedCallback += ForceGetAllQuestsRequest;
            _taskSystem.OnTaskClaimedCallback += ForceGetAllQuestsRequest;
            
            _gachaService = ServiceFactory.Instance.Resolve<ClientServices>().Get<IGacha>();
            _gachaService.GachaDropListeners += OnGachaDropMessage;
            
            _endMatchService = ServiceFactory.Instance.Resolve<EndMatchService>();
            _endMatchService.OnEndMatchRequestResponseReceived += OnEndPvpOrPveMatch;
            
            _battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            _battleModeFacade.AutoWinSucceededCallback += OnEndPvpOrPveMatch;
            
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessage);
            MessageRouter.AddListener<CharacterLevelUpMessage>(OnCharacterLevelUpMessage);
            MessageRouter.AddListener<LevelUpMessage>(OnLevelUpMessage);
            MessageRouter.AddListener<AssignCrateMessage>(OnCrateOpenedMessage);
        }

        /// <summary>
        /// Mirrors the constructor: it stops the notification coroutine, disposes the tooltip
        /// provider and removes every handler the constructor added.
        /// </summary>
        public void Dispose() {
            ScheduleDailyMissionsNotificationStopCoroutine();
            _tooltipProvider.Dispose();
            
            DailyGoalsService.OnDailyGoalsUpdated -= OnDailyGoalsUpdated;
            QuestsService.OnQuestsUpdated -= OnQuestsUpdated;
            EventQuestsService.OnEventQuestsUpdated -= OnEventQuestsUpdated;

            _gachaService.GachaDropListeners -= OnGachaDropMessage;
            _taskSystem.OnTaskStartedCallback -= ForceGetAllQuestsRequest;
            _taskSystem.OnTaskClaimedCallback -= ForceGetAllQuestsRequest;

            _endMatchService.OnEndMatchRequestResponseReceived -= OnEndPvpOrPveMatch;
            _battleModeFacade.AutoWinSucceededCallback -= OnEndPvpOrPveMatch;

            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessage);
            MessageRouter.RemoveListener<CharacterLevelUpMessage>(OnCharacterLevelUpMessage);
            MessageRouter.RemoveListener<LevelUpMessage>(OnLevelUpMessage);
            MessageRouter.RemoveListener<AssignCrateMessage>(OnCrateOpenedMessage);
        }
        #endregion
        
        #region Getters
        public List<DailyGoalOrQuestInfo> GetNonHeaderDailyGoalsCached(bool shouldOrder) {
            // The second flag is true while the on-rails tutorial is unfinished; the event-quest
            // getters below take no such flag.
            return DailyGoalsService.GetNonHeaderDailyGoalsCached(shouldOrder, !TutorialFacade.OnRailsTutorialCompleted);
        }

        public List<DailyGoalOrQuestInfo> GetQuestsCached(bool shouldOrder) {
            return QuestsService.GetQuestsCached(shouldOrder, !TutorialFacade.OnRailsTutorialCompleted);
        }

        public List<DailyGoalOrQuestInfo> GetEventQuestsQuests(bool shouldOrder) {
            return EventQuestsService.GetQuestsCached(shouldOrder);
        }
        
        public List<EventQuestInfo> GetEventQuestsCached(bool shouldOrder) {
            return EventQuestsService.GetEventQuestsCached(shouldOrder);
        }
        #endregion
        
        #region Requests
        /// <summary>
        /// The default throttle of 10 seconds is handed to the service, and
        /// GetTimeToWaitBetweenRequestsSeconds turns it into 0 until the tutorial is completed.
        /// </summary>
        public void GetDailyQuestsRequest(int timeToWaitBetweenRequestsSeconds=10, Action<GetDailyGoalsResult> getDailyGoalsCallback=null) {
            timeToWaitBetweenRequestsSeconds = GetTimeToWaitBetweenRequestsSeconds(timeToWaitBetweenRequestsSeconds);
            DailyGoalsService.GetDailyQuests(getDailyQuestsResult => {
                // Each daily-goals response tries to schedule the reset notification again. This
                // is a no-op while one is already pending.
                ScheduleDailyMissionsNotification();
                
                getDailyGoalsCallback?.Invoke(getDailyQuestsResult);
            }, timeToWaitBetweenRequestsSeconds);
        }
        
        public void GetEventQuestsRequest(
            int timeToWaitBetweenRequestsSeconds=10,
            Action<List<DailyGoalOrQuestInfo>> getQuestsCallback=null) {
                
            timeToWaitBetweenRequestsSeconds = GetTimeToWaitBetweenRequestsSeconds(timeToWaitBetweenRequestsSeconds);
            EventQuestsService.GetQuests(getQuestsCallback, timeToWaitBetweenRequestsSeconds);
        }
        
        public void GetQuestsRequest(
            int timeToWaitBetweenRequestsSeconds=10,
            Action<List<DailyGoalOrQuestInfo>> getQuestsCallback=null) {
                
            timeToWaitBetweenRequestsSeconds = GetTimeToWaitBetweenRequestsSeconds(timeToWaitBetweenRequestsSeconds);
            QuestsService.GetQuests(getQuestsCallback, timeToWaitBetweenRequestsSeconds);
        }

        /// <summary>
        /// Bypasses the throttle for all three services; every trigger handler at the end of the
        /// class uses this.
        /// </summary>
        public void ForceGetAllQuestsRequest() {
            GetDailyQuestsRequest(timeToWaitBetweenRequestsSeconds: 0);
            GetEventQuestsRequest(timeToWaitBetweenRequestsSeconds: 0);
            GetQuestsRequest(timeToWaitBetweenRequestsSeconds: 0);
        }
        
        private int GetTimeToWaitBetweenRequestsSeconds(int timeToWaitBetweenRequestsSeconds) {
            // Reads _tutorialFacade directly, relying on the constructor having resolved it. It
            // checks IsTutorialCompleted, not the on-rails flag used by the getters.
            return _tutorialFacade.IsTutorialCompleted() ? timeToWaitBetweenRequestsSeconds : 0;
        }

        /// <summary>
        /// Returns seconds until the soonest relevant event-quest deadline, or 0 if none qualifies.
        /// Times are compared in milliseconds. With server time 10,000, quest A has claim 40,000
        /// and end 60,000, so it is outside its claim period and its deadline is 40,000. Quest B
        /// has claim 10,500, so it is within 1,000 and in its claim period, and end 30,000; with a
        /// claimable related quest its deadline is 30,000. B wins, so the result is (30,000 -
        /// 10,000) / 1000 = 20.
        /// </summary>
        public float GetEventQuestNextExpirationTime() {
            var servertime = _globalTimeFacade.ServerTime();

            EventQuestInfo targetQuest = null;
            long targetQuestExp = 0L;

            var cachedItems = EventQuestsService.GetEventQuestsCached(false);
            foreach(var cachedItem in cachedItems) {
                // Ignore expired quests
                if(cachedItem.EndDate - servertime <= 1000L) {
                    continue;
                }

                // Check if we're in the claim period already
                var runningClaimPeriod = (cachedItem.ClaimDate - servertime <= 1000L);

                // Get expiration date for this particular quest. If none of the related quests can be claimed, ignore it
                if(!GetEventQuestExpirationDate(cachedItem, runningClaimPeriod, out var cachedItemExpDate)) {
                    continue;
                }

                // Keep only the earliest expiration
                if(targetQuest != null && cachedItemExpDate >= targetQuestExp) {
                    continue;
                }

                targetQuest = cachedItem;
                targetQuestExp = cachedItemExpDate;
            }

            // A zero deadline is read as "nothing found" and gives 0 instead of a negative value.
            return targetQuestExp == 0L ? 0 : (targetQuestExp - servertime) / 1000.0F;
        }

        /// <summary>
        /// Outside the claim period the deadline is the claim start. Inside it, the deadline is the
        /// event end, but only if a related quest is Claimable; otherwise, including when
        /// RelatedQuests is empty, it returns false while the out value still holds EndDate.
        /// </summary>
        private static bool GetEventQuestExpirationDate(EventQuestInfo cachedItem, bool runningClaimPeriod, out long cachedItemExpDate) {
            // Before the claim period, use the claim start time as the expiration
            if(!runningClaimPeriod) {
                cachedItemExpDate = cachedItem.ClaimDate;
                return true;
            }

            // Claim period, check that at least one quest can be claimed
            cachedItemExpDate = cachedItem.EndDate;
            foreach(var relatedQuest in cachedItem.RelatedQuests) {
                if(relatedQuest.State == EGoalQuestState.Claimable) {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Claim Requests
        public void ClaimMainHudQuest(DailyGoalOrQuestInfo mainHudQuest, Action<DailyGoalOrQuestInfo> callback) {
            // Unknown types are only logged, and the callback is never invoked for them.
            switch(mainHudQuest.GoalQuestType) {
                case EGoalQuestType.DailyGoal:
                    ClaimGoal(mainHudQuest, callback);
                    break;

                case EGoalQuestType.Quest:
                    ClaimQuest(mainHudQuest, callback);
                    break;

                case EGoalQuestType.EventQuestItem:
                case EGoalQuestType.EventQuestBonus:
                    ClaimEventQuest(mainHudQuest, callback);
                    break;

                default:
                    Debug.LogErrorFormat("Error claiming unknown quest type '{0}'", mainHudQuest.GoalQuestType);
                    break;
            }
        }
        
        public void ClaimGoal(DailyGoalOrQuestInfo dailyGoal, Action<DailyGoalOrQuestInfo> callback) {
            // A goal that is already pending returns at once without calling the callback, so only
            // the first caller's callback ever fires.
            if(!_questsWaitingBackend.Contains(dailyGoal)) {
                // The copy is taken before the request, and the response handler uses it for the
                // header comparison and for reporting.
                var goalCopy = new DailyGoalOrQuestInfo(dailyGoal, false);
                _questsWaitingBackend.Add(dailyGoal);

                DailyGoalsService.ClaimDailyQuest(dailyGoal, (success) => {
                    // HeaderDailyGoal is read when the response arrives, and the trigger fires
                    // only when the goal just claimed is that header goal.
                    if(success && goalCopy.UniqueId == HeaderDailyGoal.UniqueId) {
                        LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.DailyGoalsCompleted);
                    }

                    // The pending entry is removed before either callback path runs, so a failed
                    // goal can be claimed again. On failure the callback receives null.
                    _questsWaitingBackend.Remove(dailyGoal);
                    if(success) {
                        ClaimGoalQuestCallback(goalCopy, callback);
                    } else {
                        callback.Invoke(null);
                    }
                });
            }
        }
        
        public void ClaimEventQuest(DailyGoalOrQuestInfo quest, Action<DailyGoalOrQuestInfo> callback) {
            // Unlike ClaimGoal, there is no in-flight guard here, so repeated calls send repeated
            // requests. On failure the callback receives whatever nextQuest the service returned.
            var questCopy = new DailyGoalOrQuestInfo(quest, false);
            
            EventQuestsService.ClaimQuest(quest, (success, nextQuest) => {
                if(success) {
                    ClaimGoalQuestCallback(questCopy, callback, nextQuest);
                } else {
                    callback.Invoke(nextQuest);
                }
            });
        }

        public void ClaimQuest(DailyGoalOrQuestInfo quest, Action<DailyGoalOrQuestInfo> callback) {
            var questCopy = new DailyGoalOrQuestInfo(quest, false);
            
            QuestsService.ClaimQuest(quest, (success, nextQuest) => {
                if(success) {
                    ClaimGoalQuestCallback(questCopy, callback, nextQuest);
                } else {
                    callback.Invoke(nextQuest);
                }
            });
        }

        /// <summary>
        /// Shared success path for every claim type. Daily goals pass no nextQuest, so their
        /// callback receives null. The caller's callback runs before the completion message and the
        /// refreshes.
        /// </summary>
        private void ClaimGoalQuestCallback(DailyGoalOrQuestInfo dailyGoalOrQuestClaimed, Action<DailyGoalOrQuestInfo> callback, DailyGoalOrQuestInfo nextQuest = null) {
            AchievementFacade.ReportAchievement(dailyGoalOrQuestClaimed.AchievementId);
            _tooltipProvider.OnItemClaimed(dailyGoalOrQuestClaimed.UniqueId);
            
            callback.Invoke(nextQuest);

            MessageRouter.RaiseMessage(new GoalOrQuestClaimCompletedMessage());

            // Only the categories other than the claimed one are refreshed here. Claiming a Quest,
            // for example, refreshes event quests and daily goals but not quests.
            if (dailyGoalOrQuestClaimed.GoalQuestType != EGoalQuestType.EventQuestBonus && dailyGoalOrQuestClaimed.GoalQuestType != EGoalQuestType.EventQuestItem) {
                GetEventQuestsRequest(timeToWaitBetweenRequestsSeconds: 0);
            }

            if (dailyGoalOrQuestClaimed.GoalQuestType != EGoalQuestType.DailyGoal) {
                GetDailyQuestsRequest(timeToWaitBetweenRequestsSeconds: 0);
            }

            if (dailyGoalOrQuestClaimed.GoalQuestType != EGoalQuestType.Quest) {
                GetQuestsRequest(timeToWaitBetweenRequestsSeconds: 0);
            }
        }
        #endregion
        
        #region Updated Callbacks
        /// <summary>
        /// The tooltip provider is updated before the message is raised, so listeners of the
        /// message see a provider that is already current.
        /// </summary>
        private void OnDailyGoalsUpdated(List<DailyGoalOrQuestInfo> obj) {
            _tooltipProvider.UpdateGoals(obj);
            MessageRouter.RaiseMessage(new DailyGoalsUpdatedMessage() { DailyGoalsList = obj });
        }

        private void OnQuestsUpdated(List<DailyGoalOrQuestInfo> obj) {
            _tooltipProvider.UpdateQuests(obj);
            MessageRouter.RaiseMessage(new QuestsUpdatedMessage() { QuestsList = obj });
        }

        private void OnEventQuestsUpdated(List<EventQuestInfo> obj) {
            _tooltipProvider.UpdateEventQuests(obj);
            MessageRouter.RaiseMessage(new EventQuestsUpdatedMessage() { EventQuestsList = obj });
        }
        #endregion
        
        #region Internal
        private void ScheduleDailyMissionsNotification() {
            var mobileFacade = ServiceFactory.Instance.Resolve<MobileFacade>();
            // Skips when the reset time has passed, a notification is already pending, or
            // notifications are turned off on the device.
            if(TimeToResetDailyQuestsInSeconds <= 0.0f || _dailyMissionsNotificationScheduled || !mobileFacade.EnableNotification) {
                return;
            }

            // The seconds are truncated to whole seconds, so 3599.7 becomes 3599.
            mobileFacade.ScheduleNotification(ELocalNotificationCategory.DailyMissions, (int)TimeToResetDailyQuestsInSeconds);
            _dailyMissionsNotificationScheduled = true;

            ScheduleDailyMissionsNotificationStartCoroutine();
        }
        
        private void ScheduleDailyMissionsNotificationStartCoroutine() {
            // Stops any earlier coroutine first, so at most one wait chain runs at a time.
            ScheduleDailyMissionsNotificationStopCoroutine();
            _scheduleDailyMissionsNotificationCoroutine = EventProxy.StartCoroutine(ScheduleDailyMissionsNotificationCoroutine());
        }
        
        private void ScheduleDailyMissionsNotificationStopCoroutine() {
            if(_scheduleDailyMissionsNotificationCoroutine != null) {
                EventProxy.StopCoroutine(_scheduleDailyMissionsNotificationCoroutine);
            }
        }
        
        private IEnumerator ScheduleDailyMissionsNotificationCoroutine() {
            // The wait length is read once, when the coroutine starts; later changes to the reset
            // timestamp do not shorten or extend it.
            yield return new WaitForSeconds(TimeToResetDailyQuestsInSeconds);
            
            // Clearing the flag lets the call below schedule the next reset. If the reset time has
            // not moved past now, that call returns and the chain ends.
            _dailyMissionsNotificationScheduled = false;
            ScheduleDailyMissionsNotification();
        }
        
        /// <summary>
        /// Dispatches the same way as ClaimMainHudQuest. An unrecognized type is logged and the
        /// callback is not called.
        /// </summary>
        public void Claim(DailyGoalOrQuestInfo goalOrQuest, Action<DailyGoalOrQuestInfo> callback) {
            var isEvent = (goalOrQuest.GoalQuestType == EGoalQuestType.EventQuestItem || goalOrQuest.GoalQuestType == EGoalQuestType.EventQuestBonus);
            var isQuest = (goalOrQuest.GoalQuestType == EGoalQuestType.Quest);
            var isDailyGoal = (goalOrQuest.GoalQuestType == EGoalQuestType.DailyGoal);

            if(isEvent) {
                ClaimEventQuest(goalOrQuest, callback);
            }
            else if(isQuest) {
                ClaimQuest(goalOrQuest, callback);
            }
            else if(isDailyGoal) {
                ClaimGoal(goalOrQuest, callback);
            }
            else {
                Debug.LogErrorFormat("[DailyGoalsAndQuestsFacade.Claim()] Invalid EGoalQuestType | EGoalQuestType = {0}", goalOrQuest.GoalQuestType);
            }
        }
        #endregion
        
        #region Triggers
        private void OnEndPvpOrPveMatch() {
            ForceGetAllQuestsRequest();
        }
        
        private void OnCrateOpenedMessage(AssignCrateMessage msg) {
            ForceGetAllQuestsRequest();
        }

        private void OnLevelUpMessage(LevelUpMessage msg) {
            ForceGetAllQuestsRequest();
        }

        private void OnCharacterLevelUpMessage(CharacterLevelUpMessage msg) {
            ForceGetAllQuestsRequest();
        }

        private void OnInventoryItemsMessage(InventoryItemsMessage msg) {
            // Only character or payment-counter items trigger a refresh; an empty item list
            // triggers nothing.
            if(msg.Items.Any(IsRelatedToQuests)) {
                ForceGetAllQuestsRequest();
            }
        }

        private bool IsRelatedToQuests(PlayerItem playerItem) {
            return playerItem.Type == Inventory.Enumerations.EPlayerItemType.Character || playerItem.Type == Inventory.Enumerations.EPlayerItemType.PaymentCounter;
        }

        private void OnGachaDropMessage(GachaDropMessage msg) {
            ForceGetAllQuestsRequest();
        }
        #endregion
    }
    
    
    
    #region Messages
    
    /// <summary>
    /// Carries no data. It is raised after every successful claim, once the caller's callback has
    /// run.
    /// </summary>
    public class GoalOrQuestClaimCompletedMessage {}
    
    #endregion
}
