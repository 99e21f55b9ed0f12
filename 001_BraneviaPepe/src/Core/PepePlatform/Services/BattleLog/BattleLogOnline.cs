/*
 * Fetches the player's defense logs from the server through the platform facade and rebuilds the
 * shared list in BattleLogStorageService. Calls that arrive while a fetch is running only queue
 * their callback, and each queued callback runs on the next successful fetch. Each success
 * schedules another fetch through ActionScheduler, so the list is polled while fetches keep
 * succeeding. Reward claims are deduplicated by PlayerItemId until the server answers. A
 * successful claim dispatches leaderboard deltas, updates the inventory cache and re-fetches the
 * list, and errors from either request go to NotifyCriticalError.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.BattleLog.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Battlelog;
using Pepe.Client.Services.Transport.Data.Player.Persisted.Battle;
using Thrift.Protocol;
using UnityEngine;
using PlayerModel = Pepe.Client.Services.Transport.PlayerModel;

namespace Branevia.Pepe.Core.PepePlatform.Services.BattleLog
{
    public class BattleLogOnline : IBattleLog
    {
        /// <summary>
        /// Delay handed to ActionScheduler.ScheduleAction for the next refresh; its unit is
        /// whatever that scheduler uses.
        /// </summary>
        private const int _scheduleTimeDefenderRewardsRefresh = 60;
        /// <summary>
        /// Passed as both the tag and the id of the scheduled refresh action.
        /// </summary>
        private const string _tagIdDefenderRewardsRefresh = "batte_log_defender_rewards";

        private TimeSpan _initializeTime;
        /// <summary>
        /// True from the moment a list request is sent until its success or error handler runs; it
        /// lets ListDefenseLogs send at most one request at a time.
        /// </summary>
        private bool _isRequestingDefenseLogs;

        /// <summary>
        /// Callbacks waiting on the request that is in flight; they are cleared only after a
        /// successful fetch has invoked them.
        /// </summary>
        private readonly List<ListDefenseLogCallback> _listDefenseLogCallbacks;

        /// <summary>
        /// PlayerItemIds whose claim request is in flight; an id is added before sending and
        /// removed in both the success and error handlers.
        /// </summary>
        HashSet<string> _rewardsBeingClaimed;           
        #region Constructor

        public BattleLogOnline(ClientServices pParent) :
            base(pParent)
        {
            _listDefenseLogCallbacks = new List<ListDefenseLogCallback>();
            _rewardsBeingClaimed = new HashSet<string>();
        }

        #endregion

        #region Sub Service

        public override void Initialize()
        {
            // Wall-clock start used to time initialization for analytics.
            DateTime start = DateTime.Now;

            // This service does not have anything to initialize
            this.AnalyticsInitSuccess = true;

            Status = EStatus.Ready;

            this.AnalyticsInitComplete = true;
            _initializeTime = DateTime.Now - start;
        }

        public override void AfterInitialize()
        {
            // DateTime.Now.Millisecond is only the 0 to 999 millisecond component of the current
            // time.
            AnalyticsManager.Instance.AddBattleLogInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
            // Starts the first fetch, which on success also starts the refresh cycle.
            ListDefenseLogs();
        }

        #endregion

        #region Requests
        private void ListDefenseLogs()
        {
            ListDefenseLogs(null);
        }

        public override void ListDefenseLogs(ListDefenseLogCallback callback)
        {
            if (callback != null)
                _listDefenseLogCallbacks.Add(callback);

            // Example: two calls made before the server answers send one request, and both
            // callbacks are invoked when it succeeds.
            if (_isRequestingDefenseLogs)
                return;

            _isRequestingDefenseLogs = true;

            ListDefenseLogs request = new ListDefenseLogs(null,
                                                          ListDefenseLogSuccess,
                                                          ListDefenseLogsError);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        private void ListDefenseLogSuccess(TPlayerDefenseLogList thriftDefenseLogList)
        {
            _isRequestingDefenseLogs = false;

            // Cleared before rebuilding so the stored list mirrors only the latest server
            // response; an empty server list leaves it empty.
            BattleLogStorageService.Instance.DefenseLogList.Clear();

            for (var i = 0; i < thriftDefenseLogList.CompetitivePlayDefenseLogEntryList.Count; i++)
            {
                PlayerItemCompetitivePlayDefenseLog defenseLog = new PlayerItemCompetitivePlayDefenseLog(thriftDefenseLogList.CompetitivePlayDefenseLogEntryList[i]);

                BattleLogStorageService.Instance.DefenseLogList.Add(new DefenseLogItemModel(defenseLog));
            }

            // Callbacks get the storage's own list instance, so later fetches will change what
            // they hold.
            List<DefenseLogItemModel> defenseLogItemModelList = BattleLogStorageService.Instance.DefenseLogList;

            for (int i = 0; i < _listDefenseLogCallbacks.Count; i++)
            {
                ListDefenseLogCallback callback = _listDefenseLogCallbacks[i];

                if (callback != null)
                    callback(defenseLogItemModelList);
            }

            _listDefenseLogCallbacks.Clear();

            // schedule request to update rewards
            ActionScheduler actionScheduler = Frictionless.ServiceFactory.Instance.Resolve<ActionScheduler>();

            actionScheduler.ScheduleAction(_tagIdDefenderRewardsRefresh,
                                           _tagIdDefenderRewardsRefresh,
                                           _scheduleTimeDefenderRewardsRefresh,
                                           ListDefenseLogs);
        }

        /// <summary>
        /// Resetting the flag lets a later call retry. No refresh is scheduled on this path.
        /// </summary>
        private void ListDefenseLogsError(ErrorResponse errorResponse)
        {
            _isRequestingDefenseLogs = false;

            BaseServiceError serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.BattleLog, errorResponse);
            NotifyCriticalError(serviceError);
        }

        public override void ClaimDefenderReward(PlayerItemCompetitivePlayDefenseLog defenseLog, ClaimRewardCallback callback)
        {
            // A second claim for the same entry while the first is pending is ignored, and its
            // callback is never invoked.
            if (_rewardsBeingClaimed.Contains(defenseLog.PlayerItemId))
                return;
            _rewardsBeingClaimed.Add(defenseLog.PlayerItemId);
                
            PlayerModel.TClaimBattleLogRewardRequest request = new PlayerModel.TClaimBattleLogRewardRequest
            {
                PlayerDefenseLogEntryId = defenseLog.PlayerItemId
            };

            // The error handler comes before the success handler here; both lambdas capture
            // defenseLog so the handlers can release its id.
            ClaimDefenderReward claimDefenderReward = new ClaimDefenderReward(request,
                                                                              null,
                                                                              error => ClaimDefenderRewardError(error, defenseLog),
                                                                              response => ClaimDefenderRewardSuccess(response,
                                                                                                                     defenseLog,
                                                                                                                     callback));
            PepePlatformFacade.Instance().MakeRequest(claimDefenderReward);
        }

        private void ClaimDefenderRewardSuccess(
            ParsedServiceResponse<TBase> parsedServiceResponse,
            PlayerItemCompetitivePlayDefenseLog defenseLog,
            ClaimRewardCallback callback)
        {
            // Released first so the entry can be claimed again once this response is handled.
            _rewardsBeingClaimed.Remove(defenseLog.PlayerItemId);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedServiceResponse.EventLeaderboardsDeltas);
            _parent.Get<IPlayerInventory>().CacheUpdate(parsedServiceResponse);

            // Refreshes the list so the claimed entry's new state is stored; the callback below
            // runs before that fetch returns.
            ListDefenseLogs();

            if (callback != null)
                callback(defenseLog);
        }

        private void ClaimDefenderRewardError(ErrorResponse errorResponse, PlayerItemCompetitivePlayDefenseLog defenseLog)
        {
            _rewardsBeingClaimed.Remove(defenseLog.PlayerItemId);
            BaseServiceError serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.BattleLog, errorResponse);
            NotifyCriticalError(serviceError);
        }
        #endregion
    }
}
