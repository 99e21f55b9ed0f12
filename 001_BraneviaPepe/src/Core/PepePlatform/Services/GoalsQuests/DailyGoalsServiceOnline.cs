/*
 * Online daily-goal service that fetches the daily goal list from the server and claims individual
 * goals. It merges each response into a header goal plus a cached list of non-header goals.
 * Initialize starts the base initialization coroutine with an unthrottled first fetch, and because
 * WaitForFirstGetList is true, it waits for that response when the tutorial is enabled. The time
 * taken is reported to analytics after initialization. Every list refresh rebuilds the combined
 * cache, recomputes the main HUD quest and raises OnDailyGoalsUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Util;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Quest;
using Pepe.Client.Services.Transport.Quests;
using Pepe.Client.Services.Common;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public class DailyGoalsServiceOnline : IDailyGoalsService
    {
        private TimeSpan _initializeTime;
        private DateTime _start;
        private long _nextResetDailyGoalsTimetamp;
        /// <summary>
        /// Goals other than the header, merged in place by UpdateGoalsOrQuests. The combined cache
        /// is rebuilt from this list with the header first.
        /// </summary>
        private List<DailyGoalOrQuestInfo> _nonHeaderDailyGoalsCached = new List<DailyGoalOrQuestInfo>();

        public DailyGoalsServiceOnline(ClientServices pParent) : base(pParent) { }

        protected override bool WaitForFirstGetList => true;

        public override List<DailyGoalOrQuestInfo> AllDailyGoalsCached => _allItemsCached;

        public override long NextResetDailyGoalsTimestamp => _nextResetDailyGoalsTimetamp;
        
        public override List<DailyGoalOrQuestInfo> NonHeaderDailyGoalsCached => _nonHeaderDailyGoalsCached;

        public override void Initialize()
        {
            _start = DateTime.Now;
            
            // The first fetch passes no callback and a zero spacing. The first-time flag already
            // bypasses the spacing check.
            EventProxy.StartCoroutine(ManagedInitialization(() => GetDailyQuests(null, 0)));
        }

        protected override IEnumerator ManagedInitialization(Action firstGetListAction)
        {
            //Wait for ManagedInitialization() from the base class to return
            yield return base.ManagedInitialization(firstGetListAction);

            AnalyticsInitSuccess = true;
            AnalyticsInitComplete = true;
            // Measured from the start time recorded in Initialize, after all the base waits have
            // completed.
            _initializeTime = DateTime.Now - _start;
        }

        public override void AfterInitialize()
        {
            // The last argument is the millisecond component of the current time, from 0 to 999.
            AnalyticsManager.Instance
                            .AddGoalInitialization(
                                 AnalyticsInitSuccess,
                                 (int)_initializeTime.TotalMilliseconds,
                                 DateTime.Now.Millisecond);
        }
        public override void ClaimDailyQuest(DailyGoalOrQuestInfo dailyGoal, Action<bool> callback)
        {
            // The claim callback receives true from the success handler or false from the base
            // error handler.
            var request = new ClaimDailyQuest(
                request: new TClaimDailyQuestRequest {DailyQuestId = dailyGoal.UniqueId},
                successResponseCallback: null,
                errorResponseCallback: (erroResponse) => { OnClaimErrorResponse("DailyGoalsServiceOnline.ClaimDailyQuest()", erroResponse, dailyGoal, callback); },
                successParsedServiceResponseCallback: (successParsedServiceResponse) => { OnClaimDailyGoalSuccess(dailyGoal, successParsedServiceResponse, callback); }
            );

            Claim(request, dailyGoal);
        }

        public override void GetDailyQuests(Action<GetDailyGoalsResult> successCallback, int timeToWaitBetweenRequestsSeconds)
        {
            // Sends the timestamp of the last successful response, which stays zero until the
            // first response arrives.
            var request = new GetDailyQuests(
                new TGetDailyQuestsRequest {Timestamp = _lastTimestamp}, 
                successResponseCallback: null,
                errorResponseCallback: (ErrorResponse errorResp) => { OnGetDailyQuestsOrQuestsErrorResponse("DailyGoalsServiceOnline.GetDailyQuests()", errorResp); },
                successParsedServiceResponseCallback: (ParsedServiceResponse<TGetDailyQuestsResponse> successParsedResponse) =>
                {
                    // The base handler clears the in-flight flags and stores the new timestamp
                    // before the goals are merged.
                    OnGetDailyGoalsOrQuestsSuccess(successParsedResponse, successParsedResponse.ServiceResponse.Timestamp, () => OnGetDailyGoalsSuccess(successParsedResponse.ServiceResponse, successCallback));
                });

            GetList(request, timeToWaitBetweenRequestsSeconds);
        }

        private void OnClaimDailyGoalSuccess(DailyGoalOrQuestInfo claimedDailyGoal, ParsedServiceResponse successParsedServiceResponse, Action<bool> successCallback)
        {
            // Releases the claim count taken in Claim, so list requests can resume once no claims
            // remain. The HUD quest recomputed below no longer picks this goal, because Claimed
            // items are not eligible.
            claimedDailyGoal.State = EGoalQuestState.Claimed;
            _claimmingCount--;

            var inventoryOfflineCache = _parent.Get<IPlayerInventory>();
            inventoryOfflineCache.CacheUpdateCallback(successParsedServiceResponse);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(successParsedServiceResponse.EventLeaderboardsDeltas);
            UpdateNextMainHudQuest(AllDailyGoalsCached);
            successCallback(true);
        }

        private void OnGetDailyGoalsSuccess(TGetDailyQuestsResponse serviceResponse, Action<GetDailyGoalsResult> successCallback)
        {
            var nonHeaderDailyGoals = ConvertThriftListToGoalQuestInfoList(serviceResponse.DailyQuests, EGoalQuestType.DailyGoal);
            // The header arrives as a separate field and is wrapped on its own rather than
            // together with the list.
            var headerDailyGoal = new DailyGoalOrQuestInfo(serviceResponse.DailyQuestHeader, EGoalQuestType.DailyGoal);
            var result = new GetDailyGoalsResult(nonHeaderDailyGoals, headerDailyGoal, serviceResponse.NextResetTime);

            RefreshDailyQuestList(result);

            successCallback?.Invoke(result);
        }

        /// <summary>
        /// Applies each part of the result only when it carries data: a positive reset time, a
        /// valid header, or a non-empty goal list. The HUD quest update and the update event run
        /// every time, even when nothing changed.
        /// </summary>
        private void RefreshDailyQuestList(GetDailyGoalsResult getDailyGoalsResult)
        {
            bool shouldUpdateTimestamp = getDailyGoalsResult.NextResetTime > 0;
            bool shouldUpdateHeader = DailyGoalOrQuestInfo.IsValidDailyGoalOrQuest(getDailyGoalsResult.HeaderDailyGoal);
            bool shouldUpdateNonHeaders = getDailyGoalsResult.NonHeaderDailyGoals != null && getDailyGoalsResult.NonHeaderDailyGoals.Count > 0;

            if (shouldUpdateTimestamp)
                _nextResetDailyGoalsTimetamp = getDailyGoalsResult.NextResetTime;

            // Must run before the header copy, because it compares the cached header's id with the
            // incoming one.
            DeleteNonClaimableDailyQuestsWhenHeaderChanged(HeaderDailyGoal, getDailyGoalsResult.HeaderDailyGoal);

            if (shouldUpdateHeader)
                HeaderDailyGoal.CopyFrom(getDailyGoalsResult.HeaderDailyGoal);

            if (shouldUpdateNonHeaders)
                UpdateGoalsOrQuests(_nonHeaderDailyGoalsCached, getDailyGoalsResult.NonHeaderDailyGoals);

            // The combined list is rebuilt rather than merged, so it always holds the header
            // object followed by the non-header cache in its current order.
            if (shouldUpdateHeader || shouldUpdateNonHeaders)
            {
                AllDailyGoalsCached.Clear();
                AllDailyGoalsCached.Add(HeaderDailyGoal);
                AllDailyGoalsCached.AddRange(_nonHeaderDailyGoalsCached);
            }

            UpdateNextMainHudQuest(AllDailyGoalsCached);
            OnDailyGoalsUpdated?.Invoke(AllDailyGoalsCached);
        }

        /// <summary>
        /// When a valid header arrives with a different UniqueId, every cached goal that is not
        /// Claimable is dropped from both caches and from ClaimedList. Only goals still waiting to
        /// be claimed survive the change.
        /// </summary>
        private void DeleteNonClaimableDailyQuestsWhenHeaderChanged(DailyGoalOrQuestInfo currentHeaderDailyGoal, DailyGoalOrQuestInfo newHeaderDailyGoal)
        {
            bool noNeedToDeleteDailyQuests = currentHeaderDailyGoal == newHeaderDailyGoal;
            // This SHOULD BE checked first, otherwise would force to check IsValidDailyGoalOrQuest() every time the method is called
            if (noNeedToDeleteDailyQuests) 
                return;

            if (!DailyGoalOrQuestInfo.IsValidDailyGoalOrQuest(newHeaderDailyGoal))
            {
                return;
            }
            
            if (currentHeaderDailyGoal != null && currentHeaderDailyGoal.UniqueId == newHeaderDailyGoal.UniqueId) 
                return;

            // The header object itself may be removed here. It is added back by the rebuild in
            // RefreshDailyQuestList, which runs because the new header is valid.
            var dailyListToRemove = AllDailyGoalsCached.FindAll(dq => dq.State != EGoalQuestState.Claimable);

            for (int i = 0; i < dailyListToRemove.Count; i++)
            {
                var dailyToRemove = dailyListToRemove[i];

                AllDailyGoalsCached.Remove(dailyToRemove);
                NonHeaderDailyGoalsCached.Remove(dailyToRemove);
                ClaimedList.Remove(dailyToRemove.UniqueId);
            }
        }

        /// <summary>
        /// Ordering replaces the field with a new list. A list returned by an earlier call
        /// therefore keeps the old order and no longer receives merged items.
        /// </summary>
        public override List<DailyGoalOrQuestInfo> GetNonHeaderDailyGoalsCached(bool shouldOrder, bool orderByName = false)
        {
            if (shouldOrder)
                _nonHeaderDailyGoalsCached = OrderDailyGoalsOrQuests(_nonHeaderDailyGoalsCached, orderByName);

            return _nonHeaderDailyGoalsCached;
        }
    }
}
