using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Service.Leaderboards.Event.Alliance;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using Pepe.Client.Services.Transport.Leaderboards.Event.Alliance;

namespace Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard
{
    /// <summary>
    /// The leaderboards of the player: the competitive one and the timed events, as the event
    /// leaderboard service keeps them; their rewards, claiming them, and the standings shown.
    /// </summary>
    public class EventLeaderboardFacade
    {
        private BaseEventLeaderboardService _service;
        private readonly Dictionary<string, List<BaseEventLeaderboardCompetitor>> _contributions = new Dictionary<string, List<BaseEventLeaderboardCompetitor>>();

        /// <summary>
        /// Raised after the rewards of an event have been claimed.
        /// </summary>
        public event Action OnAfterEventClaimed;

        /// <summary>
        /// The competitive leaderboard, as the list's entry for the leagues: it has no dates, and its
        /// instance id names its tab.
        /// </summary>
        private readonly EventLeaderboardInfo _competitive = new EventLeaderboardInfo("leaderboard_competitive", "leaderboard_competitive", 0, false, false, 0, 0, 0, 0, null, true);

        /// <summary>
        /// The first use asks the server for the events; the list's listeners hear when they are in.
        /// </summary>
        private BaseEventLeaderboardService Service
        {
            get
            {
                if (_service == null)
                {
                    _service = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseEventLeaderboardService>();
                    _service.RequestLeaderboards(true);
                }

                return _service;
            }
        }

        /// <summary>
        /// Fills the list with the player's leaderboards, the competitive one first when asked for,
        /// then the events by priority.
        /// </summary>
        public void GetEventLeaderboards(List<EventLeaderboardInfo> list, bool includeCompetitive)
        {
            list.Clear();
            var all = Service.EventLeaderboards.ToList();
            if (includeCompetitive && GetCompetitiveLeaderboard() != null)
            {
                list.Add(_competitive);
            }

            list.AddRange(all.Where(i => !i.IsCompetitive).OrderByDescending(i => i.Priority));
        }

        /// <summary>
        /// The competitive leaderboard, while the player has the leaderboards; else null.
        /// </summary>
        public EventLeaderboardInfo GetCompetitiveLeaderboard()
        {
            return ServiceFactory.Instance.Resolve<InventoryFacade>().IsPlayerFeatureAvailable(PlayerFeatureType.Leaderboards) ? _competitive : null;
        }

        /// <summary>
        /// The leaderboard with this instance id, or else of this event id; null when none.
        /// </summary>
        public EventLeaderboardInfo GetEventLeaderboardInfo(string id)
        {
            return Service.GetLeaderboardInfoFromCache(id) ??
                   Service.EventLeaderboards.FirstOrDefault(i => i.InstanceId == id || i.EventId == id);
        }

        /// <summary>
        /// True while the player has not looked at the event yet.
        /// </summary>
        public bool IsNewEventForPlayer(EventLeaderboardInfo info)
        {
            return info != null && !info.IsCompetitive && info.BadgeActive;
        }

        public void AddEventListChangedListener(Action listener)
        {
            Service.OnEventListHasChanged += listener;
        }

        public void RemoveEventListChangedListener(Action listener)
        {
            Service.OnEventListHasChanged -= listener;
        }

        /// <summary>
        /// Every drop the reward can give: the guaranteed ones, then the possible ones.
        /// </summary>
        public List<RewardDrop> GetRewardDrops(GIReward reward)
        {
            var drops = new List<RewardDrop>();
            if (reward != null)
            {
                drops.AddRange(reward.GuaranteedItems);
                drops.AddRange(reward.PossibleItems);
            }

            return drops;
        }

        /// <summary>
        /// "3" for a single rank, "4-10" for a range.
        /// </summary>
        public string GetFormattedRankRange(EventLeaderboardRewardRange range)
        {
            return range.InitialBound == range.FinalBound
                ? range.InitialBound.ToString()
                : string.Format("{0}-{1}", range.InitialBound, range.FinalBound);
        }

        public void LoadEventLeaderboardLeagueAssets(LeaderboardLeaguePalleteLoader loader, string assetObject, Action<LeaderboardLeagueAssets, string> onLoaded)
        {
            loader.LoadLeagueAssetsAsync(assetObject, onLoaded);
        }

        /// <summary>
        /// Claims the rewards of an event; the event is then marked claimed.
        /// </summary>
        public void ClaimRewards(string instanceId, Action<List<GIItemDropEntity>> callback)
        {
            Service.ClaimLeaderboardReward(instanceId, (drops, removalDate) =>
            {
                var info = GetEventLeaderboardInfo(instanceId);
                if (info != null)
                {
                    info.Claimed = true;
                    info.RemovalAfterClaimDate = removalDate;
                }

                if (callback != null)
                {
                    callback(drops);
                }

                if (OnAfterEventClaimed != null)
                {
                    OnAfterEventClaimed();
                }
            });
        }

        public LeaderboardCompetitorInfo ConvertToPlayerInfo(BaseEventLeaderboardCompetitor competitor, BaseEventLeaderboardCompetitor playerCompetitor)
        {
            var player = competitor as EventLeaderboardCompetitorPlayer;
            var me = playerCompetitor as EventLeaderboardCompetitorPlayer;
            if (player != null)
            {
                bool isCurrentPlayer = me != null ? player.PlayerId == me.PlayerId : ReferenceEquals(competitor, playerCompetitor);
                return new LeaderboardCompetitorInfo(player.PlayerId, player.Position, player.PlayerLevel, player.Score, player.PlayerName,
                    player.PlayerTitle, player.AllianceInfo, isCurrentPlayer);
            }

            bool isCurrentAlliance = playerCompetitor != null && competitor.Position == playerCompetitor.Position;
            string name = competitor.AllianceInfo != null ? competitor.AllianceInfo.Name : string.Empty;
            return new LeaderboardCompetitorInfo(null, competitor.Position, 0, competitor.Score, name, null, competitor.AllianceInfo, isCurrentAlliance);
        }

        public List<LeaderboardCompetitorInfo> ConvertToPlayerInfo(List<BaseEventLeaderboardCompetitor> competitors, BaseEventLeaderboardCompetitor playerCompetitor)
        {
            return competitors.Select(c => ConvertToPlayerInfo(c, playerCompetitor)).ToList();
        }

        /// <summary>
        /// The scores the members of the player's team made in a team event, best first. Returns
        /// true while the server is being asked, false when the list held is given at once.
        /// </summary>
        public bool GetAllianceIndividualContribution(GetAllianceIndividualContributionParams parameters,
            Action<List<BaseEventLeaderboardCompetitor>, BaseEventLeaderboardCompetitor> onSuccess, Action onError)
        {
            string key = parameters.AllianceId + "/" + parameters.InstanceId;
            List<BaseEventLeaderboardCompetitor> held;
            if (!parameters.ForceRefresh && _contributions.TryGetValue(key, out held))
            {
                onSuccess(held, FindPlayer(held));
                return false;
            }

            var request = new GetAllianceIndividualContribution(
                new TGetAllianceIndividualContributionRequest
                {
                    AllianceId = parameters.AllianceId,
                    InstanceId = parameters.InstanceId,
                    Count = parameters.Count
                },
                response =>
                {
                    var competitors = response.Competitors
                                              .Select(c => (BaseEventLeaderboardCompetitor) new EventLeaderboardCompetitorPlayer(c))
                                              .OrderBy(c => c.Position)
                                              .ToList();
                    _contributions[key] = competitors;
                    onSuccess(competitors, FindPlayer(competitors));
                },
                error =>
                {
                    if (onError != null)
                    {
                        onError();
                    }
                },
                null);
            PepePlatformFacade.Instance().MakeRequest(request);
            return true;
        }

        private static BaseEventLeaderboardCompetitor FindPlayer(List<BaseEventLeaderboardCompetitor> competitors)
        {
            string owner = Services.Account.AccountSystem.Instance.Owner;
            return competitors.OfType<EventLeaderboardCompetitorPlayer>().FirstOrDefault(c => c.PlayerId == owner);
        }
    }
}
