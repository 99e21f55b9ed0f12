/*
 * Client-side cache of event leaderboards keyed by instance id, with event configs kept by event
 * id and competitor lists per tier. UpdateLeaderboards reconciles the cache with a server
 * response: it adds new instances, marks known ones outdated when the player's tier changed, and
 * drops instances absent from the response. UpdateCompetitors and TryGetCompetitors share the
 * outdated flag on each info, so a tier change invalidates cached tier lists until fresh data
 * arrives. Badge acknowledgement is saved to player prefs when the app loses focus and applied
 * again after each update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.Storage;
using Branevia.Pepe.Core.Storage.PersistenceServices;
using Pepe.Client.Services.Transport.Leaderboards;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard
{
    public sealed class EventLeaderboardCache : IDisposable
    {
        /// <summary>
        /// Holds the same info objects as _infoByInstanceId, but sorted by instance id for ordered
        /// enumeration.
        /// </summary>
        public readonly SortedList<string, EventLeaderboardInfo> EventLeaderboards;
        private readonly Dictionary<string, EventLeaderboardConfig> _configByEventId;
        private readonly Dictionary<string, EventLeaderboardInfo> _infoByInstanceId;
        /// <summary>
        /// Created empty with capacity 33 when an instance is first seen; it is filled only by
        /// UpdateCompetitors.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int /* tier index */, List<BaseEventLeaderboardCompetitor>>> _competitorsPerTierPerInstanceId;

        /// <summary>
        /// Distinguishes new instances from cached ones during UpdateLeaderboards; it is kept in
        /// step with EventLeaderboards by RemoveEventByInstanceId.
        /// </summary>
        public readonly HashSet<string> KnownInstanceIds;
        /// <summary>
        /// One shared instance is handed out on every competitor cache miss.
        /// </summary>
        public readonly List<BaseEventLeaderboardCompetitor> EmptyCompetitorsList = new List<BaseEventLeaderboardCompetitor>(0);

        public EventLeaderboardCache()
        {
            // Listener is removed in Dispose; without that, the cache would keep persisting badges
            // after disposal.
            Util.EventProxy.OnApplicationLostFocus.AddListener(PersistLeaderboardBadges);
            EventLeaderboards = new SortedList<string, EventLeaderboardInfo>(16);
            _configByEventId = new Dictionary<string, EventLeaderboardConfig>(16);
            _infoByInstanceId = new Dictionary<string, EventLeaderboardInfo>(16);
            _competitorsPerTierPerInstanceId = new Dictionary<string, Dictionary<int, List<BaseEventLeaderboardCompetitor>>>(16);
            KnownInstanceIds = new HashSet<string>();
        }

        // Returns whether we have learned new stuff from this response (like new events or removed events)
        public bool UpdateLeaderboards(TGetLeaderboardsResponse obj)
        {
            // Example: with A and B cached and a response listing B and C, C is added, A is
            // removed, B is only checked for a tier change, and the result is true.
            bool anyChanges = false;

            HashSet<string> processedInstanceIds = new HashSet<string>();

            // Read each event
            foreach (TLeaderboardEventInfo tdo in obj.LeaderboardEvents)
            {
                bool knowThisInstance = KnownInstanceIds.Contains(tdo.InstanceId);
                processedInstanceIds.Add(tdo.InstanceId);

                // If we know this Instance ID, all we have to do is to update the competitor in the cache
                // It is the only value that might have changed
                if (knowThisInstance)
                {
                    int tier = EventLeaderboardUtils.GetTier(tdo.CompetitorInformation);
                    EventLeaderboardInfo info = null;
                    // A tier change invalidates the cached competitor lists; the next
                    // TryGetCompetitors clears them and UpdateCompetitors recopies the player.
                    if (_infoByInstanceId.TryGetValue(tdo.InstanceId, out info) && info.Competitor.Tier != tier)
                    {
                        info.SetOutdated();
                    }

                    continue;
                }
                
                anyChanges = true;
                // Adding the id before the Add calls below means a repeated id later in the same
                // response takes the known branch instead of hitting a duplicate key.
                KnownInstanceIds.Add(tdo.InstanceId);

                // Create new cache entries for the info and competitors
                EventLeaderboardInfo info_ = new EventLeaderboardInfo(tdo, this);
                if(tdo.CompetitorInformation == null)
                {
                    Debug.LogError(DebugLogHelper.FormatWithMethodCalls("Backend problem: TGetLeaderboardViewResponse.CompetitorInformation is null!"));
                }
                info_.Competitor = EventLeaderboardUtils.ConvertToCompetitorInfo(tdo.CompetitorInformation);

                EventLeaderboards.Add(info_.InstanceId, info_);
                _infoByInstanceId.Add(info_.InstanceId, info_);
                _competitorsPerTierPerInstanceId.Add(info_.InstanceId, new Dictionary<int, List<BaseEventLeaderboardCompetitor>>(33));
            }

            // Read each event config
            foreach(TLeaderboardEventConfig config in obj.LeaderboardEventConfigs)
            {
                if(!_configByEventId.ContainsKey(config.Id))
                {
                    _configByEventId.Add(config.Id, new EventLeaderboardConfig(config));
                } // Else : we already have a cached version of this config, no need to do anything
            }

            // Remove/Uncache outdated events
            List<string> instanceIds = EventLeaderboards.Keys.ToList();
            // The keys are copied first because RemoveEventByInstanceId modifies EventLeaderboards
            // while this loop runs.
            foreach (string instanceId in instanceIds)
            {
                if (!processedInstanceIds.Contains(instanceId))
                {
                    anyChanges = true;
                    RemoveEventByInstanceId(instanceId);
                }
            }

            // Runs after the list is final, so removed instances are never processed and new ones
            // get their acknowledged state applied.
            ProcessLeaderboardBadges();
            return anyChanges;
        }

        public void UpdateCompetitors(string instanceId, int tier, BaseEventLeaderboardCompetitor playerCompetitor, List<BaseEventLeaderboardCompetitor> allCompetitors)
        {
            // Data for an instance that is not cached, for example one already removed, is
            // dropped.
            if (!_infoByInstanceId.ContainsKey(instanceId))
            {
                return;
            }
            
            // Cache current player (hence global leaderboard and player tier are in sync)
            EventLeaderboardInfo leaderboardInfo = _infoByInstanceId[instanceId];
            
            if (playerCompetitor.Tier != leaderboardInfo.Competitor.Tier)
            {
                leaderboardInfo.SetOutdated();
            }
            
            // Only an outdated info takes the player's data, and it is then marked up to date, so
            // later calls with the same tier leave the stored competitor unchanged.
            if (leaderboardInfo.IsCompetitorsCacheOutdated)
            {
                leaderboardInfo.Competitor.Copy(playerCompetitor);
                leaderboardInfo.SetUpToDate();
            }

            // Cache all competitors
            Dictionary<int, List<BaseEventLeaderboardCompetitor>> tiers = _competitorsPerTierPerInstanceId[leaderboardInfo.InstanceId];
            
            if (tiers.ContainsKey(tier))
            {
                tiers.Remove(tier);
            }
            
            // Stores the caller's list reference, replacing any earlier list for this tier.
            tiers.Add(tier, allCompetitors);
        }

        public bool TryGetInfoByInstanceId(string instanceId, out EventLeaderboardInfo info)
        {
            return _infoByInstanceId.TryGetValue(instanceId, out info);
        }
        
        public bool TryGetConfigByEventId(string eventId, out EventLeaderboardConfig config)
        {
            return _configByEventId.TryGetValue(eventId, out config);
        }

        public bool TryGetCompetitors(string instanceId, int tier, out List<BaseEventLeaderboardCompetitor> competitors)
        {
            EventLeaderboardInfo leaderboardInfo;
            if (_infoByInstanceId.ContainsKey(instanceId))
            {
                leaderboardInfo = _infoByInstanceId[instanceId];
                // An outdated instance loses all its tier lists and reports a miss, so the caller
                // must fetch again and pass the result through UpdateCompetitors.
                if (leaderboardInfo.IsCompetitorsCacheOutdated)
                {
                    if (_competitorsPerTierPerInstanceId.ContainsKey(leaderboardInfo.InstanceId))
                    {
                        _competitorsPerTierPerInstanceId[leaderboardInfo.InstanceId].Clear();
                    }
            
                    competitors = EmptyCompetitorsList;
                    return false;
                }
                
                if (_competitorsPerTierPerInstanceId.ContainsKey(leaderboardInfo.InstanceId) && _competitorsPerTierPerInstanceId[leaderboardInfo.InstanceId].TryGetValue(tier, out competitors))
                {
                    return true;
                }
            }
            
            competitors = EmptyCompetitorsList;
            return false;
        }
        
        /// <summary>
        /// Returns null when the instance id is not cached.
        /// </summary>
        public EventLeaderboardInfo GetInfoByInstanceId(string instanceId)
        {
            EventLeaderboardInfo info = null;
            _infoByInstanceId.TryGetValue(instanceId, out info);

            return info;
        }
        
        /// <summary>
        /// Does nothing when the instance or tier is not cached.
        /// </summary>
        public void RemoveCompetitorsInTier(string instanceId, int tier)
        {
            if (!_competitorsPerTierPerInstanceId.ContainsKey(instanceId))
            {
                return;
            }
            
            _competitorsPerTierPerInstanceId[instanceId].Remove(tier);
        }

        private void ProcessLeaderboardBadges()
        {
            // Stored as ids joined by '|' with a trailing separator; e.g. "a|b|" gives {"a", "b",
            // ""}, and the empty entry matches no instance.
            string[] persistedBadges = PlayerPrefsPersistenceService.GetString(EPersistentDataKey.LeaderboardsBadgeData, null).Split('|');
            HashSet<string> acknowledgedBadges = new HashSet<string>(persistedBadges);

            foreach (KeyValuePair<string, EventLeaderboardInfo> kvp in EventLeaderboards)
            {
                EventLeaderboardInfo info = kvp.Value;
                // This can only turn a badge off; an acknowledged instance stays off, and none is
                // switched on here.
                info.BadgeActive = info.BadgeActive && !acknowledgedBadges.Contains(info.InstanceId);
            }
        }

        private void PersistLeaderboardBadges()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, EventLeaderboardInfo> kvp in EventLeaderboards)
            {
                EventLeaderboardInfo info = kvp.Value;
                // Only inactive badges of non-competitive events in Started or Preview state are
                // recorded; the whole value is rewritten, so ids of instances no longer cached
                // drop out.
                if (!info.BadgeActive && !info.IsCompetitive && (info.State == EEventLeaderboardState.Started || info.State == EEventLeaderboardState.Preview))
                {
                    sb.Append(info.InstanceId).Append("|");
                }
            }

            PlayerPrefsPersistenceService.SetString(EPersistentDataKey.LeaderboardsBadgeData, sb.ToString());
        }

        public void Dispose()
        {
            Util.EventProxy.OnApplicationLostFocus.RemoveListener(PersistLeaderboardBadges);
        }
        
        /// <summary>
        /// Clears the instance from all four instance-keyed collections; event configs stay cached.
        /// </summary>
        public void RemoveEventByInstanceId(string instanceId)
        {
            KnownInstanceIds.Remove(instanceId);
            EventLeaderboards.Remove(instanceId);
            _infoByInstanceId.Remove(instanceId);
            _competitorsPerTierPerInstanceId.Remove(instanceId);
        }
    }
}
