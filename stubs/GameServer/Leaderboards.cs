// Stand-in for the game's server: the competitive leaderboard (leagues by trophies, rankings, rewards, payouts) and the event leaderboards.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Leaderboards;
using Pepe.Client.Services.Service.Leaderboards.Event;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Leaderboards;
using Pepe.Client.Services.Transport.Leaderboards.Event;

namespace GameServer
{
    /// <summary>
    /// The leaderboards of <c>data/leaderboards.json</c>. The leagues go up by their minimum trophies: a player is in
    /// the highest league its trophies reach, and a league's ranking is the server's accounts in it by trophies. Each
    /// league names the rewards of its rank ranges and of a promotion to it, which a player who has reached the
    /// league claims once. The payout schedule is a first payout and its interval. Each event leaderboard runs
    /// again every period from its start, its claim period at its end; a reward that its config's RewardScoreMap
    /// names gives the player its points while it runs, and its standings are the server's accounts by their points.
    /// </summary>
    public static class Leaderboards
    {
        private sealed class Data
        {
            public long PayoutSchedule;
            public long PayoutFrequency;
            public List<League> Leagues = new List<League>();
            public List<EventSchedule> Events = new List<EventSchedule>();
        }

        private sealed class League
        {
            public string LeagueIdentifier;
            public string LeagueLocKey;
            public int MinTrophyThreshold;
            public Dictionary<TEAssetType, string> AssetsMap = new Dictionary<TEAssetType, string>();
            public string PromotionReward;
            public List<RewardRange> Rewards = new List<RewardRange>();
        }

        private sealed class RewardRange
        {
            public int InitialBound;
            public int FinalBound;
            public string Reward;
        }

        private sealed class EventSchedule
        {
            public long Start;
            public long Period;
            /// <summary>How long after each start its claim period begins.</summary>
            public long ClaimAfter;
            public TLeaderboardEventConfig Config;
        }

        private const string DataFile = "leaderboards.json";

        public static void Register(Server server)
        {
            Content content = server.Content;
            var data = content.Read<Data>(DataFile);
            data.Events.ForEach(e => Content.Complete(e.Config));

            server.Handle<GetPayoutTime>(call => new TGetPayoutTimeResponse { PayoutSchedule = data.PayoutSchedule, PayoutFrequency = data.PayoutFrequency });
            server.Handle<GetLeaguesInformation>(call => new TGetLeaguesInformationResponse
            {
                LastLeaguesUpdate = server.State.Now(),
                LeaderboardLeagueInfo = data.Leagues.Select(l => new TLeaderboardLeagueInfo
                {
                    LeagueIdentifier = l.LeagueIdentifier, LeagueLocKey = l.LeagueLocKey, MinTrophyThreshold = l.MinTrophyThreshold, AssetsMap = l.AssetsMap
                }).ToList()
            });
            server.Handle<GetPlayerPosition>(call =>
            {
                int league = LeagueOf(data, call.Player, content);
                return new TGetPlayerPositionResponse { CurrentLeagueIndex = league, LastLeaguesUpdate = server.State.Now(), Ranking = Ranking(data, call.Server, call.Player, league) };
            });
            server.Handle<GetTopPlayers>(call =>
            {
                int league = IndexOf(data, call.Get<TGetTopPlayersRequest>().LeagueId);
                return new TGetTopPlayersResponse { CurrentLeagueIndex = league, LastLeaguesUpdate = server.State.Now(), Ranking = Ranking(data, call.Server, call.Player, league) };
            });
            // The player's league now and the highest reached, beside those the player was last told of.
            server.Handle<GetCurrentLeague>(call =>
            {
                Account player = call.Player;
                int league = LeagueOf(data, player, content);
                player.MaxLeague = Math.Max(player.MaxLeague, league);
                var answer = new TGetCurrentLeagueResponse
                {
                    CurrentPlayerLeaguesInfo = new TCurrentPlayerLeaguesInfo { CurrentLeagueIndex = league, MaxLeagueIndex = player.MaxLeague },
                    PreviousPlayerLeaguesInfo = new TPreviousPlayerLeaguesInfo { CurrentLeagueIndex = player.ToldLeague, MaxLeagueIndex = player.ToldMaxLeague }
                };
                player.ToldLeague = league;
                player.ToldMaxLeague = player.MaxLeague;
                return answer;
            });
            server.Handle<GetRewardsByLeague>(call => Rewards(content, data.Leagues[IndexOf(data, call.Get<TGetRewardsByLeagueRequest>().LeagueIdentifier)]));
            server.Handle<GetMyLeagueRewards>(call => Rewards(content, data.Leagues[LeagueOf(data, call.Player, content)]));
            server.Handle<ClaimPromotionRewards>(call =>
            {
                var request = call.Get<TClaimPromotionRewardsRequest>();
                int league = IndexOf(data, request.LeagueId);
                if (league > call.Player.MaxLeague || data.Leagues[league].PromotionReward == null || data.Leagues[league].PromotionReward != request.RewardId)
                {
                    throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no promotion reward " + request.RewardId + " of " + request.LeagueId + " for the player");
                }

                if (call.Player.ClaimedPromotions.Contains(request.LeagueId))
                {
                    throw new ServiceError(TECustomErrorType.LEADERBOARDS_PROMOTION_REWARDS_ALREADY_CLAIMED, "promotion to " + request.LeagueId + " claimed already");
                }

                call.Player.ClaimedPromotions.Add(request.LeagueId);
                Models.GiveReward(call, request.RewardId);
                return null;
            });

            server.Handle<GetLeaderboards>(call =>
            {
                long now = server.State.Now();
                var events = data.Events.Where(e => e.Start <= now).Select(e => EventOf(e, now, call)).ToList();
                return new TGetLeaderboardsResponse
                {
                    LeaderboardEvents = events,
                    LeaderboardEventConfigs = call.Get<TGetLeaderboardsRequest>().RetrieveConfigs ? data.Events.Select(e => e.Config).ToList() : null
                };
            });
        }

        /// <summary>
        /// The points that the reward is worth in each event leaderboard running now, before its claim period, go to the
        /// call's player and to the answer's deltas, by the instance's id.
        /// </summary>
        public static void Scored(Call call, string rewardId)
        {
            long now = call.Server.State.Now();
            foreach (EventSchedule schedule in call.Server.Content.Read<Data>(DataFile).Events.Where(e => e.Start <= now))
            {
                int points;
                Dictionary<string, int> map = schedule.Config.RewardScoreMap;
                long start = schedule.Start + (now - schedule.Start) / schedule.Period * schedule.Period;
                if (map == null || !map.TryGetValue(rewardId, out points) || now >= start + schedule.ClaimAfter) continue;
                string instance = InstanceOf(schedule, now);
                call.Player.EventPoints[instance] = Points(call.Player, instance) + points;
                if (!call.Deltas.ContainsKey(instance)) call.Deltas[instance] = new List<int>();
                call.Deltas[instance].Add(points);
            }
        }

        /// <summary>The id of the event's instance running now: one per period since its start.</summary>
        private static string InstanceOf(EventSchedule schedule, long now)
        {
            return schedule.Config.Id + "_" + (now - schedule.Start) / schedule.Period;
        }

        private static int Points(Account account, string instance)
        {
            int points;
            return account.EventPoints.TryGetValue(instance, out points) ? points : 0;
        }

        /// <summary>The index of the highest league that the account's trophies reach.</summary>
        private static int LeagueOf(Data data, Account account, Content content)
        {
            int trophies = Trophies(account, content);
            return Math.Max(0, data.Leagues.FindLastIndex(l => l.MinTrophyThreshold <= trophies));
        }

        private static int Trophies(Account account, Content content)
        {
            TCurrency trophy = content.GameItems.CurrencyListResponse.CurrencyList.First(c => c.CurrencyBehaviour == TECurrencyBehaviour.TROPHY);
            return Models.Quantity(account, trophy.Id);
        }

        private static int IndexOf(Data data, string leagueId)
        {
            int index = data.Leagues.FindIndex(l => l.LeagueIdentifier == leagueId);
            if (index < 0) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no league " + leagueId);
            return index;
        }

        /// <summary>
        /// The account's standing, as its profile shows it: its league, its place in the league's ranking, its trophies,
        /// and the most it has held (those it holds now, or those it held before its last loss of some).
        /// </summary>
        public static TLeague Standing(Server server, Account account)
        {
            var data = server.Content.Read<Data>(DataFile);
            int league = LeagueOf(data, account, server.Content), trophies = Trophies(account, server.Content);
            account.HighestTrophies = Math.Max(account.HighestTrophies, trophies);
            return new TLeague
            {
                Id = data.Leagues[league].LeagueIdentifier, Position = Ranking(data, server, account, league).CurrentPlayerIndex + 1,
                CurrentTrophies = trophies, HighestTrophies = account.HighestTrophies
            };
        }

        /// <summary>The server's accounts in the league, most trophies first; the player's index among them, or -1.</summary>
        private static TLeaderboardRankingInfo Ranking(Data data, Server server, Account player, int league)
        {
            Content content = server.Content;
            List<Account> ranked = server.State.Accounts.Where(a => LeagueOf(data, a, content) == league).OrderByDescending(a => Trophies(a, content)).ToList();
            return new TLeaderboardRankingInfo
            {
                CurrentPlayerIndex = ranked.IndexOf(player),
                PlayersRanking = ranked.Select((a, i) => new TLeaderboardEntryInfo
                {
                    Id = a.Owner, Name = a.Name, Level = Handlers.Level(a), ActiveTitle = a.ActiveTitle, RankingPosition = i + 1, TrophyCount = Trophies(a, content)
                }).ToList()
            };
        }

        private static TGetRewardsByLeagueResponse Rewards(Content content, League league)
        {
            return new TGetRewardsByLeagueResponse
            {
                PromotionRewards = league.PromotionReward == null ? null : Models.GameItem<TReward>(content, league.PromotionReward),
                ScheduledRewards = league.Rewards.Select(r => new TLeaderboardRewardsRange
                {
                    InitialBound = r.InitialBound, FinalBound = r.FinalBound, Rewards = Models.GameItem<TReward>(content, r.Reward)
                }).ToList()
            };
        }

        /// <summary>
        /// The event's instance running now (one per period since its start) and the call's player in it: its points,
        /// its place among the server's accounts by their points (those of equal points in the order they came), sent
        /// from 0 as the client counts it, and the tier of that place.
        /// </summary>
        private static TLeaderboardEventInfo EventOf(EventSchedule schedule, long now, Call call)
        {
            long round = (now - schedule.Start) / schedule.Period;
            long start = schedule.Start + round * schedule.Period;
            string instance = InstanceOf(schedule, now);
            int position = call.Server.State.Accounts.OrderByDescending(a => Points(a, instance)).ToList().IndexOf(call.Player) + 1;
            TTier tier = schedule.Config.Leagues[0].Tiers.FirstOrDefault(t => t.LowerBound <= position && position <= t.UpperBound);
            return new TLeaderboardEventInfo
            {
                InstanceId = instance,
                EventId = schedule.Config.Id,
                Priority = schedule.Config.Priority,
                StartDate = start,
                ClaimDate = start + schedule.ClaimAfter,
                EndDate = start + schedule.Period,
                CompetitorInformation = new TLeaderboardEventCompetitorInformation
                {
                    PlayerInformation = new TLeaderboardEventPlayerInformation
                    {
                        PlayerId = call.Player.Owner, PlayerName = call.Player.Name, PlayerLevel = Handlers.Level(call.Player), PlayerTitle = call.Player.ActiveTitle,
                        Position = position - 1, Score = Points(call.Player, instance), Tier = tier != null ? tier.TierPriority : 0
                    }
                }
            };
        }
    }
}
