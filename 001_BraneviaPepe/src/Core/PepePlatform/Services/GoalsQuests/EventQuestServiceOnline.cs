/*
 * Keeps two linked caches of online event quests: the list of events and the flat list of their
 * quest items. Both are refreshed from each event quest response. A refresh first removes items
 * the response no longer lists, then rebuilds the events and merges the items. It then relinks
 * every event to the merged items, raises the update event and schedules the next refresh at the
 * earliest event end. _itemQuestDictionary ties each item id to its event; claims use it to swap
 * in a chain's next quest, and GetFamilyId uses it to build grouping keys.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Util;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Quest;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.quests;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public class EventQuestServiceOnline : BaseEventQuestService
    {
        
        /// <summary>
        /// Tag and id under which the ActionScheduler holds the refresh timer; every scheduled
        /// refresh reuses this same pair.
        /// </summary>
        private const string _actionSchedulerTag = "EventQuestServiceOnline";
        private const string _actionSchedulerId = "UpdateEventQuests";

        /// <summary>
        /// Maps a related quest's UniqueId to the event that lists it. Ids are only added or
        /// overwritten, never removed, so an id from an earlier response keeps resolving to the
        /// event it was last mapped to.
        /// </summary>
        private readonly Dictionary<string, EventQuestInfo> _itemQuestDictionary;

        public EventQuestServiceOnline(ClientServices parent)
            : base(parent)
        {
            EventQuestsCached = new List<EventQuestInfo>();
            _itemQuestDictionary = new Dictionary<string, EventQuestInfo>();
        }

        List<EventQuestInfo> EventQuestsCached { get; set; }

        protected override bool WaitForFirstGetList => false;

        /// <summary>
        /// The first fetch runs inside the base managed-initialization coroutine, with no callback
        /// and no wait between requests.
        /// </summary>
        public override void Initialize() {
            EventProxy.StartCoroutine(ManagedInitialization(() => 
            {
                GetQuests(null, 0);
            }));
        }

        #region overrides
        public override List<DailyGoalOrQuestInfo> QuestsCached
        {
            get => _allItemsCached;
            protected set => _allItemsCached = value;
        }

        /// <summary>
        /// With shouldOrder the list is sorted in place by the element type's default ordering, so
        /// any caller already holding the list also sees the new order.
        /// </summary>
        public override List<DailyGoalOrQuestInfo> GetQuestsCached(bool shouldOrder) {
            if(shouldOrder) QuestsCached.Sort();
            return QuestsCached;
        }
        
        /// <summary>
        /// Only each event's RelatedQuests is sorted here; the event list itself is sorted after
        /// every refresh in OnGetEventQuestResponse.
        /// </summary>
        public override List<EventQuestInfo> GetEventQuestsCached(bool shouldOrder) {
            if(shouldOrder) {
                for(int i = 0; i < EventQuestsCached.Count; i++) {
                    EventQuestsCached[i].RelatedQuests.Sort();
                }
            }
            return EventQuestsCached;
        }

        public override void GetQuests(Action<List<DailyGoalOrQuestInfo>> successCallback, int timeToWaitBetweenRequestsSeconds) {
            // The request carries _lastTimestamp, which OnGetEventQuestResponse sets from each
            // response; errors go to the shared base error handler.
            GetEventQuests service = new GetEventQuests(
                new TGetQuestsRequest { Timestamp = _lastTimestamp },
                null,
                errorResp => {
                    OnGetDailyQuestsOrQuestsErrorResponse("QuestServiceOnline.GetEventQuests()", errorResp);
                },
                (response => {
                    OnGetEventQuestResponse(response, successCallback);
                })
            );
            
            GetList(service, timeToWaitBetweenRequestsSeconds);
        }

        /// <summary>
        /// Item quests are converted as EventQuestItem and the optional header quests as
        /// EventQuestBonus. Both go into QuestsCached in one UpdateGoalsOrQuests call, and a null
        /// header list adds nothing.
        /// </summary>
        void UpdateEventQuestsItems(ParsedServiceResponse<TGetEventQuestsResponse> response) {
            var dailyGoalsAndHeaders = new List<DailyGoalOrQuestInfo>(ConvertThriftListToGoalQuestInfoList(response.ServiceResponse.EventQuestInfos, EGoalQuestType.EventQuestItem));
            if(response.ServiceResponse.HeaderEventQuestInfos != null) {
                dailyGoalsAndHeaders.AddRange(ConvertThriftListToGoalQuestInfoList(response.ServiceResponse.HeaderEventQuestInfos, EGoalQuestType.EventQuestBonus));
            }
            UpdateGoalsOrQuests(QuestsCached, dailyGoalsAndHeaders);
        }
        
        /// <summary>
        /// Returns through expirationTime the earliest EndDate among the new events, or
        /// long.MaxValue when the response has none. For events ending at 5000 and 3000 it gives
        /// 3000.
        /// </summary>
        void UpdateEventQuests(ParsedServiceResponse<TGetEventQuestsResponse> response, long serverTime, out long expirationTime) {
            // Before the cache is replaced, the item objects of old events are marked Unavailable
            // if their event is missing from the response or its EndDate is not after serverTime.
            for(int i = 0; i < EventQuestsCached.Count; i++) {
                EventQuestInfo e = EventQuestsCached[i];
                if(!response.ServiceResponse.EventQuests.Exists(q => q.Id == e.Id) || serverTime >= e.EndDate) {
                    for(int j = 0; j < e.RelatedQuests.Count; j++) {
                        e.RelatedQuests[j].State = EGoalQuestState.Unavailable;
                    }
                }
            }

            long tmpExpirationTime = long.MaxValue;
            // The event cache is rebuilt from scratch, so EventQuestInfo objects from the previous
            // response are dropped from it.
            EventQuestsCached.Clear();
            foreach (var r in response.ServiceResponse.EventQuests)
            {
                var eventQuestInfo = new EventQuestInfo(r);
                EventQuestsCached.Add(eventQuestInfo);
                if(eventQuestInfo.EndDate < tmpExpirationTime) {
                    tmpExpirationTime = eventQuestInfo.EndDate;
                }
                foreach (var id in r.RelatedQuests)
                    _itemQuestDictionary[id] = eventQuestInfo;
            }
            expirationTime = tmpExpirationTime;
        }

        /// <summary>
        /// Collects the identifiers from both the item and header lists of the response. The header
        /// list may be null; the item list is read without a check.
        /// </summary>
        private void ClearOldEvents(ParsedServiceResponse<TGetEventQuestsResponse> response) {
            HashSet<string> availableIds = new HashSet<string>();
            for(int i = 0; i < response.ServiceResponse.EventQuestInfos.Count; i++) {
                TQuestInfo eventQuestInfo = response.ServiceResponse.EventQuestInfos[i];
                if(!availableIds.Contains(eventQuestInfo.QuestIdentifer)) {
                    availableIds.Add(eventQuestInfo.QuestIdentifer);
                }
            }
            for(int i = 0; response.ServiceResponse.HeaderEventQuestInfos != null && i < response.ServiceResponse.HeaderEventQuestInfos.Count; i++) {
                TQuestInfo eventQuestInfo = response.ServiceResponse.HeaderEventQuestInfos[i];
                if(!availableIds.Contains(eventQuestInfo.QuestIdentifer)) {
                    availableIds.Add(eventQuestInfo.QuestIdentifer);
                }
            }

            // Walks backwards so RemoveAt does not shift entries not yet visited; each dropped
            // quest is also marked Unavailable before it leaves the list.
            for(int i = QuestsCached.Count - 1; i >= 0; i--) 
            {
                DailyGoalOrQuestInfo goalQuestInfo = QuestsCached[i];
                if(!availableIds.Contains(goalQuestInfo.UniqueId)) {
                    goalQuestInfo.State = EGoalQuestState.Unavailable;
                    QuestsCached.RemoveAt(i);
                }
            }
        }

        private void OnGetEventQuestResponse(
            ParsedServiceResponse<TGetEventQuestsResponse> response,
            Action<List<DailyGoalOrQuestInfo>> successCallback
        ) {
            // Pruning runs first so the merge and relinking below only work with ids the response
            // still lists.
            ClearOldEvents(response);

            long serverTime = _parent.Get<IGlobalTime>().ServerTime();
            IsFirstTimeRunningGetList = false;
            IsRunningGetDailyGoalsOrQuests = false;
            // Stored for the next GetEventQuests request.
            _lastTimestamp = response.ServiceResponse.Timestamp;
            long closestExpirationTime;
            UpdateEventQuests(response, serverTime, out closestExpirationTime);
            UpdateEventQuestsItems(response);
            // Runs after UpdateEventQuestsItems so each event is linked against the merged
            // QuestsCached, not the list as it was before the merge.
            for(int i = 0; i < EventQuestsCached.Count; i++) {
                EventQuestInfo e = EventQuestsCached[i];
                e.UpdateRelatedQuestsReferences(QuestsCached);
            }
            EventQuestsCached.Sort();
            UpdateNextMainHudQuest(QuestsCached);
            RaiseQuestsModified();

            // A refresh is scheduled only when events exist and the earliest end is still ahead.
            // With no events, closestExpirationTime stays long.MaxValue and nothing is scheduled.
            if(response.ServiceResponse.EventQuests.Count > 0 && serverTime < closestExpirationTime) {
                ScheduleUpdate(serverTime, closestExpirationTime);
            }

            successCallback?.Invoke(QuestsCached);
        }
        
        void ScheduleUpdate(long serverTime, long closestExpirationTime) {
            var actionScheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();
            // The difference is divided by 1000 into seconds, so the times are treated as
            // milliseconds: an end 3000 ahead gives 3 seconds. The division is done in float
            // before widening to double.
            double timeDifferenceInSec = (closestExpirationTime - serverTime) / 1000f;
            actionScheduler.ScheduleAction(_actionSchedulerId, _actionSchedulerTag, timeDifferenceInSec, UpdateEventQuests, false, true);
        }
        
        /// <summary>
        /// Scheduler target: a full refetch with no callback and no wait.
        /// </summary>
        void UpdateEventQuests() {
            GetQuests(null, 0);
        }

        public override void ClaimQuest(DailyGoalOrQuestInfo quest, Action<bool, DailyGoalOrQuestInfo> callback)
        {
            // A quest already in ClaimedList returns at once without calling callback.
            if (ClaimedList.Contains(quest.UniqueId))
                return;
            var request = new ClaimQuest(
                new TClaimQuestRequest {QuestId = quest.UniqueId},
                null,
                errorResponse =>
                {
                    OnClaimErrorResponse("QuestServiceOnline.ClaimQuest()", errorResponse, quest, errorCallback => callback(errorCallback, null));
                },
                successParsedServiceResponse => 
                {
                    OnClaimQuestSuccess(successParsedServiceResponse, callback, quest);
                }
            );

            Claim(request, quest);
        }
        
        /// <summary>
        /// Inventory and leaderboard deltas are applied before the callback runs. When the server
        /// sends a next quest with a different id, it replaces the claimed quest in its event's
        /// RelatedQuests. The instance used is the one found in QuestsCached after the merge; the
        /// list is then re-sorted and the new id is mapped to that event. The callback gets that
        /// next quest only when the ids differ, otherwise null. The claimed quest is removed from
        /// QuestsCached in every case.
        /// </summary>
        void OnClaimQuestSuccess(ParsedServiceResponse<TClaimQuestResponse> successParsedServiceResponse, Action<bool, DailyGoalOrQuestInfo> successCallback, DailyGoalOrQuestInfo quest)
        {
            quest.State = EGoalQuestState.Claimed;
            _claimmingCount--;
            _parent.Get<IPlayerInventory>().CacheUpdateCallback(successParsedServiceResponse);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(successParsedServiceResponse.EventLeaderboardsDeltas);

            var serviceResponse = successParsedServiceResponse.ServiceResponse;

            bool shouldReeneableClaim = false;
            DailyGoalOrQuestInfo nextQuest = null;
            if (serviceResponse.NextQuest != null)
            {
                // The next quest keeps the claimed quest's GoalQuestType, so an item stays an item
                // and a bonus stays a bonus.
                nextQuest = new DailyGoalOrQuestInfo(serviceResponse.NextQuest, quest.GoalQuestType);

                UpdateGoalOrQuest(nextQuest, QuestsCached);

                shouldReeneableClaim = quest.UniqueId != nextQuest.UniqueId;
                if(shouldReeneableClaim && _itemQuestDictionary.TryGetValue(quest.UniqueId, out EventQuestInfo itemQuest)) {
                    itemQuest.RelatedQuests.Remove(quest);
                    nextQuest = QuestsCached.Find(i => i.UniqueId == nextQuest.UniqueId);
                    itemQuest.RelatedQuests.Add(nextQuest);
                    itemQuest.RelatedQuests.Sort();
                    _itemQuestDictionary[nextQuest.UniqueId] = itemQuest;
                }
                UpdateNextMainHudQuest(QuestsCached);
                RaiseQuestsModified();
            }

            QuestsCached.Remove(quest);

            successCallback(true, shouldReeneableClaim ? nextQuest : null);
        }
        /// <summary>
        /// Passes the event list, not the item list, to OnEventQuestsUpdated.
        /// </summary>
        void RaiseQuestsModified()
        {
            OnEventQuestsUpdated?.Invoke(EventQuestsCached);
        }

        /// <summary>
        /// Builds a grouping key. For an item mapped to event "E1", it returns "E1_BONUS" when the
        /// item is that event's BonusQuest, else "E1_" plus its Priority, such as "E1_2". An
        /// unmapped item gives only its Priority, such as "2".
        /// </summary>
        protected override string GetFamilyId(DailyGoalOrQuestInfo goal) {
            if(_itemQuestDictionary.TryGetValue(goal.UniqueId, out EventQuestInfo e)) {
                if(e.BonusQuest != null && e.BonusQuest.UniqueId == goal.UniqueId) {
                    return e.Id + "_BONUS";
                } else {
                    return e.Id + "_"  + goal.Priority.ToString();
                }
            }
            return goal.Priority.ToString();
        }
        #endregion
    }
}
