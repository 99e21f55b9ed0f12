/*
 * Shared base for the daily-goal and quest services. It spaces out list requests and sends only
 * one at a time, tracks claims still awaiting a response, merges fresh server data into cached
 * objects in place, and picks the quest shown on the main HUD. Subclasses build the transport
 * requests, pass them to GetList or Claim, and route the responses to the success and error
 * handlers here, which clear the in-flight flags. ManagedInitialization runs as a coroutine and
 * sets the service Ready once its dependencies are ready and, where required, the first list
 * response has arrived. _claimmingCount links the two paths, because GetList does nothing while
 * any claim is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Util;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.quests;
using Thrift.Protocol;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public abstract class DailyGoalsAndQuestsServiceBase : IClientSubService, IHudQuestProvider
    {
        /// <summary>
        /// Counts claim requests that were sent but not yet answered. Claim increments it, and the
        /// claim error handler here and the subclass success handler decrement it.
        /// </summary>
        protected int _claimmingCount = 0;
        protected long _lastTimestamp;
        /// <summary>
        /// Cleared by the first list response, whether it succeeds or fails. Until then GetList
        /// skips its spacing check, and initialization may wait on this flag.
        /// </summary>
        private bool _isFirstTimeRunningGetList = true;
        /// <summary>
        /// Time of the last list request that was actually sent, which GetList compares against the
        /// requested spacing.
        /// </summary>
        private DateTime _lastGetListRequestTime;
        /// <summary>
        /// Holds the UniqueIds of items with a claim sent or confirmed. An entry is dropped when a
        /// claim fails for any reason other than already-claimed, or when merged data replaces a
        /// claimed item.
        /// </summary>
        protected readonly List<string> ClaimedList = new List<string>();
        protected List<DailyGoalOrQuestInfo> _allItemsCached = new List<DailyGoalOrQuestInfo>();

        protected abstract bool WaitForFirstGetList { get; }

        public DailyGoalOrQuestInfo MainHudQuest { get; protected set; }

        public bool IsFirstTimeRunningGetList
        {
            get => _isFirstTimeRunningGetList;
            protected set => _isFirstTimeRunningGetList = value;
        }

        public bool IsRunningGetDailyGoalsOrQuests { get; set; }

        protected DailyGoalsAndQuestsServiceBase(ClientServices pParent) : base(pParent) { }

        /// <summary>
        /// Waits frame by frame, in order, for the item service, then the first list response, then
        /// the global time service, and then marks this service Ready.
        /// </summary>
        protected virtual IEnumerator ManagedInitialization(Action firstGetListAction)
        {
            //Wait for GameItemService to be ready
            var gameItemService = _parent.Get<BaseGameItemService>();

            // Each loop ends as soon as the item service is Ready or already holds items of the
            // given type.
            while (gameItemService.Status != EStatus.Ready && !gameItemService.HasType(GameItemType.Reward)) 
                yield return null;
            while (gameItemService.Status != EStatus.Ready && !gameItemService.HasType(GameItemType.Asset)) 
                yield return null;

            //If tutorial is disable don't wait to have a New Service Ready
            if (!TutorialFacade.DisableTutorial)
            {
                //If it is the first time a get list is run, then wait for the first call
                firstGetListAction();
                while (WaitForFirstGetList && IsFirstTimeRunningGetList) yield return null;
            }

            //Wait for the Global Time service to be ready
            var globalTimeService = _parent.Get<IGlobalTime>();
            
            while (globalTimeService.Status != EStatus.Ready) yield return null;
            
            Status = EStatus.Ready;
        }

        public override void AfterInitialize() { }

        /// <summary>
        /// Sends a list request unless one is already in flight or a claim is pending. After the
        /// first response, requests must also be at least timeToWaitBetweenRequestsSeconds apart.
        /// Skipped calls are dropped, not queued.
        /// </summary>
        protected void GetList<TR, TE>(Request<TR, TE> request, int timeToWaitBetweenRequestsSeconds)
            where TR : TBase where TE : ErrorResponse
        {
            if (IsRunningGetDailyGoalsOrQuests)
                return;

            if (_claimmingCount > 0)
                return;

            double elapsedTimeInSeconds = TimeDiffHelper.GetElapsedTimeInSeconds(_lastGetListRequestTime, out DateTime now);

            // For example, with a 30-second spacing and the last request sent 10 seconds ago, the
            // call returns without sending.
            if (IsFirstTimeRunningGetList == false && elapsedTimeInSeconds < timeToWaitBetweenRequestsSeconds)
                return;
            
            // The send time is recorded before the request goes out, so the spacing counts from
            // when a request is sent, not from when its response arrives.
            _lastGetListRequestTime = now;
            IsRunningGetDailyGoalsOrQuests = true;
            PepePlatformFacade.Instance().MakeRequest(request, false);
        }

        /// <summary>
        /// Marks the item as claimed and counts the claim before sending, so GetList stays blocked
        /// until a response handler decrements the count.
        /// </summary>
        protected void Claim<TR, TE>(Request<TR, TE> request, DailyGoalOrQuestInfo dailyGoalOrQuest)
            where TR : TBase where TE : ErrorResponse
        {
            ClaimedList.Add(dailyGoalOrQuest.UniqueId);
            _claimmingCount++;
            PepePlatformFacade.Instance().MakeRequest(request, false);
        }

        /// <summary>
        /// Refreshes the inventory cache from the response, clears the first-time and in-flight
        /// flags, and stores the server timestamp, which the subclass sends with its next list
        /// request. Only then does it hand over to the subclass merge callback.
        /// </summary>
        protected void OnGetDailyGoalsOrQuestsSuccess(ParsedServiceResponse successParsedResponse, long timestamp, Action successCallback)
        {
            var inventoryOfflineCache = _parent.Get<IPlayerInventory>();
            inventoryOfflineCache.CacheUpdateCallback(successParsedResponse);

            IsFirstTimeRunningGetList = false;
            IsRunningGetDailyGoalsOrQuests = false;
            _lastTimestamp = timestamp;
            successCallback();
        }

        /// <summary>
        /// Clears the same flags as the success path, so a failed request blocks neither
        /// initialization nor later GetList calls.
        /// </summary>
        protected void OnGetDailyQuestsOrQuestsErrorResponse(string requestMethodName, ErrorResponse errorResponse)
        {
            IsFirstTimeRunningGetList = false;
            IsRunningGetDailyGoalsOrQuests = false;
            OnErrorResponse(requestMethodName, errorResponse);
        }

        protected void OnClaimErrorResponse(string requestMethodName, ErrorResponse errorResponse, DailyGoalOrQuestInfo dailyGoalOrQuest, Action<bool> errorCallback)
        {
            _claimmingCount--;
            var errorDetails = $" | [OnClaimErrorResponse()] Claim failed! dailyGoalOrQuest = {dailyGoalOrQuest}";
            // Only code 299 combined with the QuestAlreadyClaimed custom type counts as a double
            // claim. In that case the item is set to Claimed, keeps its ClaimedList entry, and the
            // error is reported without an error log. Any other failure returns the item to
            // Claimable and removes its entry.
            bool claimedAlreadyError = errorResponse.Code == 299 && (int)errorResponse.customError.Type == (int)ExternalServiceErrors.QuestAlreadyClaimed;
            var errorGroup = claimedAlreadyError ? EServiceErrorGroup.PossibleDoubleClaimDailyQuestsOrQuests : EServiceErrorGroup.DailyQuestsAndQuests;

            EGoalQuestState newState = EGoalQuestState.Claimable;
            if(claimedAlreadyError)
            {
                newState = EGoalQuestState.Claimed;
            }
            else 
            {
                ClaimedList.Remove(dailyGoalOrQuest.UniqueId);
            }

            dailyGoalOrQuest.State = newState;

            OnErrorResponse(requestMethodName, errorResponse, errorGroup, !claimedAlreadyError, errorDetails);
            // The caller's callback receives false in both cases.
            errorCallback(false); 
        }

        /// <summary>
        /// Logs only when isError is set, but always turns the response into a service error of the
        /// given group and raises it as critical.
        /// </summary>
        private void OnErrorResponse(string requestMethodName, ErrorResponse errorResponse, EServiceErrorGroup serviceErrorGroup = EServiceErrorGroup.DailyQuestsAndQuests, bool isError = true, string errorDetails = "")
        {
            var errorMessage = $"[OnErrorResponse()] [{requestMethodName}] errorResponse.customError = {errorResponse.customError} | errorResponse.Code = {errorResponse.Code}" + errorDetails;
            if (isError) 
                Debug.LogErrorFormat(errorMessage);
            
            var serviceError = ServiceErrorFactory.Instance.GetServiceError(serviceErrorGroup, errorResponse);
            NotifyCriticalError(serviceError);
        }

        /// <summary>
        /// Wraps each transport quest as a DailyGoalOrQuestInfo of the given type, keeping the
        /// server's order.
        /// </summary>
        protected List<DailyGoalOrQuestInfo> ConvertThriftListToGoalQuestInfoList(List<TQuestInfo> thriftQuestList, EGoalQuestType goalQuestType)
        {
            List<DailyGoalOrQuestInfo> newList = new List<DailyGoalOrQuestInfo>();

            for (int i = 0; i < thriftQuestList.Count; i++)
                newList.Add(new DailyGoalOrQuestInfo(thriftQuestList[i], goalQuestType));

            return newList;
        }
        
        protected void UpdateGoalsOrQuests(List<DailyGoalOrQuestInfo> currentList, List<DailyGoalOrQuestInfo> newList)
        {
            for (int i = 0; i < newList.Count; i++)
                UpdateGoalOrQuest(newList[i], currentList);
        }

        protected virtual string GetFamilyId(DailyGoalOrQuestInfo goal) => goal.Priority.ToString();
        
        /// <summary>
        /// Merges one incoming item into currentList in place. A match by UniqueId is overwritten
        /// first; failing that, the first item of the same family is overwritten; failing that, the
        /// item is appended. Overwriting copies into the existing object, so references held
        /// elsewhere see the new data.
        /// </summary>
        protected void UpdateGoalOrQuest(DailyGoalOrQuestInfo newDailyGoalOrQuest, List<DailyGoalOrQuestInfo> currentList)
        {
            int index = currentList.FindIndex((q) => q.UniqueId == newDailyGoalOrQuest.UniqueId);

            if (index >= 0)
            {
                ReplaceDailyQuestOrQuest(currentList[index], newDailyGoalOrQuest);
                return;
            }

            string family = GetFamilyId(newDailyGoalOrQuest);
            // With the default family, an incoming item with id b and priority 2 overwrites the
            // data of a cached item with id a and priority 2.
            int indexOfSamePriority = currentList.FindIndex((q) => GetFamilyId(q) == family);

            if (indexOfSamePriority >= 0)
            {
                ReplaceDailyQuestOrQuest(currentList[indexOfSamePriority], newDailyGoalOrQuest);
            }
            else
            {
                currentList.Add(newDailyGoalOrQuest);
                // Any leftover ClaimedList entry for the newly added id is dropped.
                ClaimedList.Remove(newDailyGoalOrQuest.UniqueId);
            }
        }

        private void ReplaceDailyQuestOrQuest(DailyGoalOrQuestInfo currentDailyGoalOrQuest, DailyGoalOrQuestInfo newDailyGoalOrQuest)
        {
            // This check reads the cached state before CopyFrom overwrites it. The id removed is
            // the incoming item's id.
            if (currentDailyGoalOrQuest.State == EGoalQuestState.Claimed)
                ClaimedList.Remove(newDailyGoalOrQuest.UniqueId);

            currentDailyGoalOrQuest.CopyFrom(newDailyGoalOrQuest);
        }

        /// <summary>
        /// Returns a new sorted list. Items are ordered by item name only when orderByName is set,
        /// since otherwise that key is empty for all of them. The remaining keys are state
        /// descending by enum value, priority ascending with null items as 0, progress rate
        /// descending, and finally title.
        /// </summary>
        protected static List<DailyGoalOrQuestInfo> OrderDailyGoalsOrQuests(List<DailyGoalOrQuestInfo> listOfDailyGoalsOrQuests, bool orderByName = false)
        {
            var orderByPriorityGoal = listOfDailyGoalsOrQuests.OrderBy(item => ItemByName(item, orderByName))
                                                              .ThenByDescending(i => i.State)
                                                              .ThenBy(QuestPriority)
                                                              .ThenByDescending(item => item.RateProgress)
                                                              .ThenBy(item => item.TitleText);
            return orderByPriorityGoal.ToList();
        }

        private static string ItemByName(DailyGoalOrQuestInfo dailyGoalOrQuest, bool orderByName) 
            => orderByName ? dailyGoalOrQuest.ItemName : string.Empty;

        private static int QuestPriority(DailyGoalOrQuestInfo dailyGoalOrQuest) => 
            dailyGoalOrQuest?.Priority ?? 0;

        /// <summary>
        /// Picks the enabled item with the lowest MainHudPriority whose state is Available or
        /// Claimable. Ties keep the earliest item, and MainHudQuest becomes null when no item
        /// qualifies.
        /// </summary>
        public virtual void UpdateNextMainHudQuest(List<DailyGoalOrQuestInfo> currentList)
        {
            DailyGoalOrQuestInfo candidate = null;

            for (int i = 0, count = currentList.Count; i < count; i++)
            {
                var next = currentList[i];
                // With no candidate yet, -1 cast to uint gives 4294967295, so the first eligible
                // item always passes the comparison. For example, priorities 3, 1, 1 select the
                // second item.
                uint candidatePriority = (uint)(candidate?.MainHudPriority ?? -1);
                bool isNextDailyQuestMainHudPriority = next.MainHudPriority < candidatePriority;
                if (isNextDailyQuestMainHudPriority && next.IsMainHudEnabled)
                {
                    bool isAvailableToPlay = next.State == EGoalQuestState.Available || next.State == EGoalQuestState.Claimable;
                    if (isAvailableToPlay)
                    {
                        candidate = currentList[i];
                    }
                }
            }

            MainHudQuest = candidate;
        }
    }
}
