/*
 * Serves leaderboard data to the UI by forwarding requests to BaseLeaderboardService and keeping
 * player state around them: the league list, a short-lived cache of the player's own ranking, a
 * rewards cache and the payout schedule. The constructor resolves its services, subscribes to UI
 * view-state changes and starts the league and payout-time requests, and Dispose must be called to
 * remove that subscription. The league list and payout schedule stay null until their service
 * callbacks run, so lookups made before then return -1, null, an empty string or "not scheduled".
 * A trophy change seen on the home screen triggers a new promotion check and a rescheduled payout
 * notification. LeaderboardStrategyEmpty is a do-nothing implementation of the same interface.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards.Strategies {
    public class LeaderboardStrategy : ILeaderboardStrategy {
        /// <summary>
        /// Length of the claim window after each payout; GetClaimInterval turns it into 3,600,000
        /// ms, the unit server time uses in the payout math.
        /// </summary>
        private const double ClaimIntervalMinutes = 60d;

        private readonly BaseLeaderboardService _leaderboardService;
        private readonly IGlobalTime _timeService;
        private readonly LeaguePromotionManager _promotionManager;
        private readonly LeaderboardRewardsCache _rewardsCache;
        private readonly string _playerId;
        /// <summary>
        /// Filled by OnGetLeaguesSuccess and null until then; order matters, since GetTopLeague
        /// takes the last entry and index lookups return positions in this list.
        /// </summary>
        private List<LeaderboardLeagueInfo> _leagues;
        /// <summary>
        /// Server time in ms of the last payout notification scheduled, so the same time is not
        /// scheduled twice.
        /// </summary>
        private long _lastScheduledNotification;
        /// <summary>
        /// Null until GetPayoutTimeCallback runs; IsClaimPeriod and GetPayoutDate dereference it
        /// directly, so each caller checks IsNextPayoutScheduled first.
        /// </summary>
        private LeaderboardPayoutSchedule _leaderboardPayoutSchedule;

        private readonly InventoryFacade _inventoryFacade;
        /// <summary>
        /// After construction only OnViewStateChange refreshes this, so IsTrophyAmountDirty stays
        /// true from a trophy change until the player reaches the home screen.
        /// </summary>
        private int _trophiesCount;

        public LeaderboardStrategy(string playerId) {
            _playerId = playerId;
            ClientServices clientServices = ServiceFactory.Instance.Resolve<ClientServices>();
            _leaderboardService = clientServices.Get<BaseLeaderboardService>();
            _timeService = clientServices.Get<IGlobalTime>();
            _promotionManager = new LeaguePromotionManager(_leaderboardService, _playerId);
            _rewardsCache = new LeaderboardRewardsCache();
            UIManager.Instance.OnAfterViewStateChange += OnViewStateChange;
            // Until this callback arrives the payout schedule is null and every payout query
            // reports nothing scheduled.
            _leaderboardService.GetPayoutTime(_playerId, GetPayoutTimeCallback);

            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _trophiesCount = _inventoryFacade.Currency.Trophy;

            // Built after _inventoryFacade and _trophiesCount are set because its predicate reads
            // IsTrophyAmountDirty; it also gets the 60-second expiry.
            _getMyLeagueCache = new RequestCache<LeaderboardRankingInfo>(() => IsTrophyAmountDirty, _getMyLeagueCacheExpirationTimeInSecs);

            // Started last, once every field it relies on is set; its callback fills _leagues and
            // then runs the first promotion check.
            GetLeagues();
        }

        public bool IsTrophyAmountDirty {
            get {
                return (_trophiesCount != _inventoryFacade.Currency.Trophy);
            }
        }

        public void Dispose() {
            // Removes the handler added in the constructor; without it UIManager keeps calling
            // into this instance after it is discarded.
            UIManager.Instance.OnAfterViewStateChange -= OnViewStateChange;
        }

        public void UpdatePayoutLocalNotification(long lastPayoutArrivalTime) {
            // Only a payout that arrived at or after the latest payout boundary reschedules;
            // passing true lets it schedule even inside the claim window.
            if (IsCurrentPayout(lastPayoutArrivalTime)) {
                SchedulePayoutLocalNotification(true);
            }
        }

        public bool HasLeagues() {
            return _leagues != null && _leagues.Count > 0;
        }

        #region GetMyLeague

        /// <summary>
        /// Callers waiting on the in-flight GetMyLeague request, chained as one multicast delegate;
        /// non-null means a request is already outstanding.
        /// </summary>
        private Action<LeaderboardRankingInfo> _getMyLeagueCallbacks;
        private RequestCache<LeaderboardRankingInfo> _getMyLeagueCache;
        private const float _getMyLeagueCacheExpirationTimeInSecs = 60f;

        public void GetMyLeagueRankInfo(Action<LeaderboardRankingInfo> successCallback) {
            // While the cache is invalid, concurrent calls share one service request: the first
            // caller starts it, later ones are chained on, and OnGetMyLeagueSuccess answers all of
            // them. A valid cache answers through EventProxy.InvokeNextFrame rather than inline.
            if (!_getMyLeagueCache.IsValid) {
                if (_getMyLeagueCallbacks == null) {
                    _getMyLeagueCallbacks = successCallback;
                    _leaderboardService.GetMyLeague(OnGetMyLeagueSuccess);
                } else {
                    _getMyLeagueCallbacks += successCallback;
                }
            } else {
                EventProxy.InvokeNextFrame(() => successCallback.Invoke(_getMyLeagueCache.Get()));
            }
        }

        private void OnGetMyLeagueSuccess(LeaderboardRankingInfo result) {
            // The result is stored before any waiter runs, and the delegate is cleared afterwards
            // so the next call with an invalid cache starts a new request.
            _getMyLeagueCache.Set(result);
            _getMyLeagueCallbacks.Invoke(result);
            _getMyLeagueCallbacks = null;
        }

        #endregion

        public void GetLeagueTopPlayers(string leagueId, Action<LeaderboardRankingInfo> successCallback)
        {
            _leaderboardService.GetLeagueTopPlayers(leagueId, successCallback);
        }

        public int GetIndexByLeague(string id)
        {
            // Returns the first match; -1 both when the id is absent and when leagues have not
            // loaded yet.
            if (_leagues != null)
            {
                for (var i = 0; i < _leagues.Count; ++i)
                {
                    if (_leagues[i].LeagueId.Equals(id))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public LeaderboardLeagueInfo GetLeague(string leagueId)
        {
            // Null when leagues are not loaded or no league has this id.
            return _leagues?.Find(p => p.LeagueId.Equals(leagueId));
        }

        public LeaderboardLeagueInfo GetLeagueByIndex(int index) {
            LeaderboardLeagueInfo leagueInfo = null;
            // Before OnGetLeaguesSuccess _leagues is null, and this logs and returns null.
            if (_leagues != null && index >= 0 && index < _leagues.Count) {
                leagueInfo = _leagues[index];
            } else {
                UnityEngine.Debug.LogWarningFormat("[LeaderboardStrategy] League index {0} is out of range!", index);
            }
            return leagueInfo;
        }

        public void GetRewards(string leagueId, Action<LeaderboardRewardsInfo> successCallback) {
            // An empty or null id asks for the player's own league rewards, which bypass the
            // rewards cache.
            if (string.IsNullOrEmpty(leagueId)) {
                _leaderboardService.GetMyLeagueRewards(successCallback);
            } else {
                GetRewardsByLeagueId(leagueId, successCallback);
            }
        }

        public TimeSpan GetNextPayoutTime(out bool isClaimPeriod)
        {
            // Before the schedule arrives this reports TimeSpan.MaxValue and no claim period.
            if (!IsNextPayoutScheduled())
            {
                isClaimPeriod = false;
                return TimeSpan.MaxValue;
            }

            long payoutDate = GetPayoutDate();
            isClaimPeriod = IsClaimPeriod();
            // Example: next payout at 10,000,000 ms and server time 9,400,000 ms gives 600,000 ms,
            // ten minutes.
            return TimeSpan.FromMilliseconds(payoutDate - _timeService.ServerTime());
        }

        public bool HasPlayerBeenPromotedTo(string leagueId)
        {
            bool hasBeenPromoted = false;
            // The promotion manager works with list positions, so the id is mapped to an index
            // first; an unknown id, or leagues not yet loaded, gives false.
            int index = GetLeagueIndexFromId(leagueId);
            if (index >= 0)
            {
                hasBeenPromoted = _promotionManager.HasPlayerBeenPromotedTo(index);
            }

            return hasBeenPromoted;
        }

        public void ClaimPromotionReward(string leagueId, string rewardId, Action successCallback)
        {
            _leaderboardService.ClaimPromotionReward(leagueId, rewardId, successCallback);
        }

        #region PRIVATE
        private void GetRewardsByLeagueId(string leagueId, Action<LeaderboardRewardsInfo> successCallback) {
            // A cache hit calls back synchronously; on a miss the response is stored under
            // leagueId before being passed on, so later calls for that league skip the service.
            LeaderboardRewardsInfo cachedResponse = _rewardsCache.GetRewards(leagueId);
            if (cachedResponse != null) {
                successCallback.Invoke(cachedResponse);
            } else {
                _leaderboardService.GetRewards(leagueId, response => {
                    _rewardsCache.AddRewards(leagueId, response);
                    successCallback.Invoke(response);
                });
            }
        }

        private void GetLeagues()
        {
            _leaderboardService.GetLeagues(_playerId, OnGetLeaguesSuccess);
        }

        private void OnGetLeaguesSuccess(LeaderboardLeagues leagues)
        {
            // Set before the promotion check because SetupPromotionAndDemotion receives this list.
            _leagues = leagues.LeaderboardLeaguesInfo;
            RequestCheckPromotion();
        }

        private void RequestCheckPromotion()
        {
            _promotionManager.CheckPromotion(checkPromotionResponse => {
                // _leagues is read when the response arrives, so the list current at that moment
                // is used.
                _promotionManager.SetupPromotionAndDemotion(_leagues, checkPromotionResponse);
            });
        }

        private void OnViewStateChange(string old, string current, int layer, object context) {
            // Trophy changes are acted on only while the home screen alone is shown; updating
            // _trophiesCount here also makes IsTrophyAmountDirty false again.
            if (Pepe.Common.Util.UI.UIManagerUtils.IsAtHomeScreenUIStateOnly())
            {
                int currentTrophieAmount = _inventoryFacade.Currency.Trophy;
                if (currentTrophieAmount != _trophiesCount)
                {
                    _trophiesCount = currentTrophieAmount;
                    // The promotion check and rescheduling run on the next frame, not inside the
                    // view-state event.
                    EventProxy.InvokeNextFrame( CheckPlayerPromotion);
                }
            }
        }

        private void CheckPlayerPromotion()
        {
            RequestCheckPromotion();
            SchedulePayoutLocalNotification();
        }

        private void SchedulePayoutLocalNotification(bool updateOnClaimPeriod = false)
        {
            if (!IsNextPayoutScheduled())
            {
                return;
            }

            // Inside the claim window nothing is rescheduled unless the caller passes true, as
            // UpdatePayoutLocalNotification does.
            if (IsClaimPeriod() && !updateOnClaimPeriod)
            {
                return;
            }

            long currentTime = _timeService.ServerTime();
            // The notification is set one claim interval after the next payout. Example: next
            // payout 7,200,000 ms, now 1,000,000 ms: scheduled 10,800,000 ms, so deltaSeconds is
            // 9,800.
            long scheduledTime = GetPayoutDate() + GetClaimInterval();
            // Skips a time that is already scheduled and any time already past.
            if (scheduledTime == _lastScheduledNotification || currentTime > scheduledTime)
            {
                return;
            }

            _lastScheduledNotification = scheduledTime;

            int deltaSeconds = (int)((scheduledTime - currentTime) / 1000); //We won't be nearing overflow any time soon, so this cast is valid
            MobileFacade mobileFacade = ServiceFactory.Instance.Resolve<MobileFacade>();
            mobileFacade.ScheduleNotification(ELocalNotificationCategory.LeaderboardPayout, deltaSeconds, null);
        }

        private bool IsCurrentPayout(long payoutArrivalTime)
        {
            if (!IsNextPayoutScheduled())
            {
                return false;
            }

            // delta -1 gives the payout boundary at or before now, as traced in GetPayoutDate.
            long previousPayout = GetPayoutDate(-1);
            return previousPayout <= payoutArrivalTime;
        }

        private void GetPayoutTimeCallback(LeaderboardPayoutSchedule response)
        {
            _leaderboardPayoutSchedule = new LeaderboardPayoutSchedule(response.PayoutTime, response.PayoutInterval);
        }

        private bool IsNextPayoutScheduled()
        {
            return _leaderboardPayoutSchedule != null;
        }

        private long GetClaimInterval()
        {
            long claimInterval = (long) TimeSpan.FromMinutes(ClaimIntervalMinutes).TotalMilliseconds;
            return claimInterval;
        }

        private bool IsClaimPeriod()
        {
            // Distance from the reference payout modulo the interval is the time since the nearest
            // boundary behind now. Example: interval 86,400,000 ms and now 1,800,000 ms past a
            // payout gives 1,800,000, within 3,600,000, so true.
            long mod = Math.Abs(_timeService.ServerTime() - _leaderboardPayoutSchedule.PayoutTime) % _leaderboardPayoutSchedule.PayoutInterval;
            return mod <= GetClaimInterval();
        }

        private long GetPayoutDate(int delta = 0)
        {
            long currentTime = _timeService.ServerTime();
            long payoutTime = _leaderboardPayoutSchedule.PayoutTime;
            long payoutInterval = _leaderboardPayoutSchedule.PayoutInterval;
            // Counts elapsed intervals, rounds up to the next boundary, then shifts by delta.
            // Example: payout 1,000, interval 600, now 2,000: 1,000/600 ≈ 1.67, ceiling 2, giving
            // 2,200; with delta -1, 1,600. Exactly on a boundary the ceiling equals the count, so
            // now itself is returned.
            double nextPayoutCounter = (double) (currentTime - payoutTime) / payoutInterval;
            long remainingTime = payoutInterval * ((long) Math.Ceiling(nextPayoutCounter) + delta);
            return payoutTime + remainingTime;
        }

        private int GetLeagueIndexFromId(string leagueId)
        {
            int index = -1;
            // Unlike GetIndexByLeague, this logs when the id is not found.
            for (int i = 0; _leagues != null && i < _leagues.Count; i++)
            {
                if (_leagues[i].LeagueId.Equals(leagueId))
                {
                    index = i;
                    break;
                }
            }

            if (index < 0)
            {
                UnityEngine.Debug.LogWarning("[LEADERBOARDS] - Could not find leagueId: " + leagueId);
            }

            return index;
        }
        #endregion

        public string GetTopLeague()
        {
            // The last list entry is taken as the top league; empty string before leagues load or
            // when the list is empty.
            return _leagues != null && _leagues.Count > 0 ? _leagues[_leagues.Count - 1].LeagueId : string.Empty;
        }
    }

    /// <summary>
    /// Implements ILeaderboardStrategy with no effect: queries return false, -1, null, an empty
    /// string or TimeSpan.MaxValue, and callbacks passed in are never invoked.
    /// </summary>
    public class LeaderboardStrategyEmpty : ILeaderboardStrategy {
        public bool IsTrophyAmountDirty {
            get {
                return false;
            }
        }

        public void Dispose() {
        }

        public string GetTopLeague() {
            return string.Empty;
        }

        public bool HasLeagues() {
            return false;
        }

        public void GetMyLeagueRankInfo(Action<LeaderboardRankingInfo> successCallback) {
        }

        public void GetLeagueTopPlayers(string leagueId, Action<LeaderboardRankingInfo> successCallback) {
        }

        public LeaderboardLeagueInfo GetLeagueByIndex(int index) {
            return null;
        }

        public void GetRewards(string leagueId, Action<LeaderboardRewardsInfo> successCallback) {
        }

        public TimeSpan GetNextPayoutTime(out bool isClaimPeriod) {
            isClaimPeriod = false;
            return TimeSpan.MaxValue;
        }

        public void UpdatePayoutLocalNotification(long lastPayoutArrivalTime) {
        }

        public bool HasPlayerBeenPromotedTo(string leagueId) {
            return false;
        }

        public void ClaimPromotionReward(string leagueId, string rewardId, Action successCallback) {
        }

        public int GetIndexByLeague(string id) {
            return -1;
        }

        public LeaderboardLeagueInfo GetLeague(string leagueId) {
            return null;
        }
    }
}
