/*
 * Fetches and claims side quests from the server and keeps them merged in QuestsCached. A fetch
 * goes through the base success handler with the response timestamp, then converts SideQuests and
 * refreshes the cache. Each refresh and each successful claim that returns a next quest updates
 * the main HUD quest and raises OnQuestsUpdated. Claims use the shared base Claim path and
 * decrement its claim counter on success.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Core.PepePlatform.Services.HomeScreen;
using Branevia.Util;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Daily;
using Pepe.Client.Services.Service.Quest;
using Pepe.Client.Services.Transport.Data.Game.Config.GoalQuests;
using Pepe.Client.Services.Transport.Data.GoalsQuest;
using Pepe.Client.Services.Transport.Data.Inventory;
using Pepe.Client.Services.Transport.Data.Player;
using Pepe.Client.Services.Transport.daily;
using Pepe.Client.Services.Transport.quests;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
        public class QuestServiceOnline : IQuestService {
        public QuestServiceOnline(ClientServices pParent) : base(pParent)
        {
        }

        /// <summary>
        /// Unlike the event quest service, this one returns true here.
        /// </summary>
        protected override bool WaitForFirstGetList { get; } = true;

        #region overrides
        public override List<DailyGoalOrQuestInfo> QuestsCached
        {
            get => _allItemsCached;
            protected set => _allItemsCached = value;
        }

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

        public override void ClaimQuest(DailyGoalOrQuestInfo quest, Action<bool, DailyGoalOrQuestInfo> callback)
        {
            // A quest already in ClaimedList returns at once without calling callback.
            if (ClaimedList.Contains(quest.UniqueId))
                return;
            var request = new ClaimQuest(
                new TClaimQuestRequest {QuestId = quest.UniqueId},
                null,
                erroResponse =>
                {
                    OnClaimErrorResponse("QuestServiceOnline.ClaimQuest()", erroResponse, quest, errorCallback => callback(errorCallback, null));
                },
                (successParsedServiceResponse) => 
                {
                    OnClaimQuestSuccess(successParsedServiceResponse, callback, quest);
                }
            );

            Claim(request, quest);
        }

        public override void GetQuests(Action<List<DailyGoalOrQuestInfo>> successCallback, int timeToWaitBetweenRequestsSeconds)
        {
            // The request carries _lastTimestamp. On success, the base handler receives the
            // response timestamp and runs OnGetQuestsSuccess as its continuation; errors go to the
            // shared base error handler.
            var service = new GetQuests(
                new TGetQuestsRequest {Timestamp = _lastTimestamp},
                null,
                (errorResp) =>
                {
                    OnGetDailyQuestsOrQuestsErrorResponse("QuestServiceOnline.GetQuests()", errorResp);
                },
                (successParsedResponse) =>
                {
                    OnGetDailyGoalsOrQuestsSuccess(successParsedResponse, successParsedResponse.ServiceResponse.Timestamp, () => {
                        OnGetQuestsSuccess(successParsedResponse.ServiceResponse, successCallback);
                    });
                }
            );

            GetList(service, timeToWaitBetweenRequestsSeconds);
        }
        
        /// <summary>
        /// The counter must drop on every success or claiming stays counted as busy. The inventory
        /// and leaderboard deltas from the response are applied after the callback, which shows the
        /// reward (home's quest popup counts it into the top bar), as the gacha's and the ads' services do.
        /// </summary>
        void OnClaimQuestSuccess(ParsedServiceResponse<TClaimQuestResponse> successParsedServiceResponse, Action<bool, DailyGoalOrQuestInfo> successCallback, DailyGoalOrQuestInfo quest)
        {
            quest.State = EGoalQuestState.Claimed;
            _claimmingCount--;

            var serviceResponse = successParsedServiceResponse.ServiceResponse;

            if (serviceResponse.NextQuest != null)
            {
                // The next quest is always typed Quest, whatever type the claimed quest had.
                var nextQuest = new DailyGoalOrQuestInfo(serviceResponse.NextQuest, EGoalQuestType.Quest);

                UpdateGoalOrQuest(nextQuest, QuestsCached);
                UpdateNextMainHudQuest(QuestsCached);

                RaiseQuestsModified();
                // The callback gets the freshly built nextQuest object, not an instance looked up
                // in QuestsCached after the merge.
                successCallback(true, nextQuest);
            }

            else
                successCallback(true, null);
            _parent.Get<IPlayerInventory>().CacheUpdateCallback(successParsedServiceResponse);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(successParsedServiceResponse.EventLeaderboardsDeltas);
        }

        private void OnGetQuestsSuccess(TGetQuestsResponse serviceResponse, Action<List<DailyGoalOrQuestInfo>> successCallback)
        {
            // Only SideQuests are read from the response, and the callback receives this converted
            // list, not QuestsCached.
            var list = ConvertThriftListToGoalQuestInfoList(serviceResponse.SideQuests, EGoalQuestType.Quest);
            RefreshQuestList(list);
            successCallback?.Invoke(list);
        }
        
        protected void RefreshQuestList(List<DailyGoalOrQuestInfo> newQuestList) {
            // A null or empty list leaves the cache untouched, but the HUD quest update and
            // OnQuestsUpdated still run.
            bool shouldRefresh = newQuestList != null && newQuestList.Count > 0;
            if(shouldRefresh) {
                UpdateGoalsOrQuests(QuestsCached, newQuestList);
            }
            UpdateNextMainHudQuest(QuestsCached);
            RaiseQuestsModified();
        }

        /// <summary>
        /// Virtual so a subclass can change what is published or to whom.
        /// </summary>
        protected virtual void RaiseQuestsModified()
        {
            OnQuestsUpdated?.Invoke(QuestsCached);
        }
        #endregion

        public override List<DailyGoalOrQuestInfo> GetQuestsCached(bool shouldOrder, bool orderByName = false) {
            // Ordering replaces QuestsCached with the ordered result instead of sorting in place;
            // orderByName is passed through to the base ordering.
            if(shouldOrder) QuestsCached = OrderDailyGoalsOrQuests(QuestsCached, orderByName);
            return QuestsCached;
        }
    }
}
