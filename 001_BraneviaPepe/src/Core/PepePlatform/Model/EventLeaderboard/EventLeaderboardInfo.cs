/*
 * Tracks one event leaderboard instance for the player: its timestamps, claim state, the player's
 * competitor entry and whether the cached competitor list needs reloading.
 * GetRemainingTimeAndRefreshState compares server time with the start, claim, end and removal
 * timestamps to pick the event state, and returns the seconds until the next boundary. Whenever
 * the state changes it calls SetOutdated. Callers read IsCompetitorsCacheOutdated to decide when
 * to refetch, and call SetUpToDate after a fetch to start a 60- or 120-second freshness window.
 * Config is looked up by EventId in the shared cache on every read.
 */
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard;
using Frictionless;
using Pepe.Client.Services.Transport.Leaderboards;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public class EventLeaderboardInfo
    {
        private static readonly float _outdatedRemainingTimeForPlayerTierInSeconds = 60.0f;
        private static readonly float _outdatedRemainingTimeForOtherTiersInSeconds = 120.0f;
        readonly GlobalTimeFacade _globalTimeFacade;
        public readonly string InstanceId;
        public readonly string EventId;
        public readonly int Priority;
        public readonly bool IsAllianceEvent;
        public bool Claimed;
        public readonly long StartDate;
        public readonly long EndDate;
        public readonly long ClaimDate;
        public long RemovalAfterClaimDate;
        public readonly bool IsCompetitive;
        public bool BadgeActive;
        public BaseEventLeaderboardCompetitor Competitor;

        /// <summary>
        /// Holds an absolute deadline in Time.time seconds, set by SetUpToDate, with zero meaning
        /// outdated. It starts at zero, so a new instance reports its cache as outdated.
        /// </summary>
        float _remainingSecondsToOutdateCache = 0f;
        EventLeaderboardCache _cacheReference;

        public EventLeaderboardInfo(string instanceId, string eventId, int priority, bool isAllianceEvent, bool claimed
            , long startDate, long endDate, long claimDate, long removalAfterClaimDate
            , EventLeaderboardCache cacheReference
            , bool isCompetitive = false)
        {
            InstanceId = instanceId;
            EventId = eventId;
            Priority = priority;
            IsAllianceEvent = isAllianceEvent;
            Claimed = claimed;
            StartDate = startDate;
            EndDate = endDate;
            ClaimDate = claimDate;
            RemovalAfterClaimDate = removalAfterClaimDate;
            IsCompetitive = isCompetitive;
            // Ended is the starting state, so the first refresh marks the cache outdated unless it
            // also computes Ended. Competitive instances skip both the refresh and the time
            // facade, and stay Ended.
            State = EEventLeaderboardState.Ended;
            BadgeActive = true;

            _cacheReference = cacheReference;

            if (!IsCompetitive)
            {
                _globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
                GetRemainingTimeAndRefreshState();
            }
        }

        public EventLeaderboardInfo(TLeaderboardEventInfo info, EventLeaderboardCache cacheReference)
            :this(info.InstanceId, info.EventId, info.Priority, info.AllianceBased, info.Claimed
                 , info.StartDate, info.EndDate, info.ClaimDate, info.EventClaimedEndTimestamp, cacheReference)
        { }

        /// <summary>
        /// True only when a competitor entry is set and its score is above zero. It decides between
        /// Claim and DidNotParticipate, and it selects the shorter freshness window.
        /// </summary>
        public bool IsPlayerParticipating => (Competitor != null && Competitor.Score > 0);

        /// <summary>
        /// Outdated when the deadline is zero, because SetOutdated was called or it was never set,
        /// or when Time.time has reached it.
        /// </summary>
        public bool IsCompetitorsCacheOutdated => Mathf.Approximately(_remainingSecondsToOutdateCache, 0.0f) || (_remainingSecondsToOutdateCache - Time.time <= 0.0f);

        public EEventLeaderboardState State { get; private set; }

        public EventLeaderboardConfig Config
        {
            get
            {
                if (_cacheReference == null)
                {
                    return null;
                }

                _cacheReference.TryGetConfigByEventId(EventId, out EventLeaderboardConfig config);

                return config;
            }
        }

        /// <summary>
        /// Timestamps are server milliseconds, checked in the order start, claim, end. Each gap is
        /// divided by 1000 and floored at zero: StartDate 10000 with server time 4500 gives 5.5
        /// seconds and state Preview. Past ClaimDate and before EndDate, an unclaimed event becomes
        /// Claim or DidNotParticipate and returns the seconds to EndDate. A claimed one returns the
        /// seconds to RemovalAfterClaimDate and stays Claimed until that passes, then becomes
        /// Ended. Past EndDate the state is Ended and 0 is returned.
        /// </summary>
        public float GetRemainingTimeAndRefreshState()
        {
            if (IsCompetitive)
            {
                return 0.0f;
            }

            long currentDate = _globalTimeFacade.ServerTime();
            float remainingSeconds = Mathf.Max(0.0f, (StartDate - currentDate) / 1000.0f);

            if (remainingSeconds > 0.0f)
            {
                if (State != EEventLeaderboardState.Preview)
                {
                    SetOutdated();
                }

                State = EEventLeaderboardState.Preview;

                return remainingSeconds;
            }

            remainingSeconds = Mathf.Max(0.0f, (ClaimDate - currentDate) / 1000.0f);

            if (remainingSeconds > 0.0f)
            {
                if (State != EEventLeaderboardState.Started)
                {
                    SetOutdated();
                }

                State = EEventLeaderboardState.Started;

                return remainingSeconds;
            }

            remainingSeconds = Mathf.Max(0.0f, (EndDate - currentDate) / 1000.0f);

            if (remainingSeconds > 0.0f)
            {
                if (!Claimed)
                {
                    if (State != EEventLeaderboardState.Claim && State != EEventLeaderboardState.DidNotParticipate)
                    {
                        SetOutdated();
                    }

                    State = IsPlayerParticipating ? EEventLeaderboardState.Claim : EEventLeaderboardState.DidNotParticipate;
                }
                else
                {
                    remainingSeconds = Mathf.Max(0.0f, (RemovalAfterClaimDate - currentDate) / 1000.0f);

                    State = remainingSeconds > 0f ? EEventLeaderboardState.Claimed : EEventLeaderboardState.Ended;
                }

                return remainingSeconds;
            }

            if (State != EEventLeaderboardState.Ended)
            {
                SetOutdated();
            }

            State = EEventLeaderboardState.Ended;

            return 0f;
        }

        public override string ToString()
        {
            return $"InstanceId: {InstanceId} EventId: {EventId} " +
                $"Priority: {Priority} IsAllianceEvent: {IsAllianceEvent} Claimed: {Claimed} " +
                $"StartDate: {StartDate} EndDate: {EndDate} ClaimDate: {ClaimDate} " +
                $"Competitor: {Competitor} Config: {Config}";
        }

        public void SetOutdated()
        {
            _remainingSecondsToOutdateCache = 0.0f;
        }

        /// <summary>
        /// A participating player's cache stays fresh for 60 seconds, and anyone else's for 120.
        /// </summary>
        public void SetUpToDate()
        {
            _remainingSecondsToOutdateCache = Time.time + (IsPlayerParticipating ?
                _outdatedRemainingTimeForPlayerTierInSeconds :
                _outdatedRemainingTimeForOtherTiersInSeconds);
        }
    }
}
