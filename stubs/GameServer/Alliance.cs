// Stand-in for the game's server: the alliances (created by their recipe, recommended, searched, joined, left, kicked from), their crate events given to their members, scored and claimed, and their members' contributions.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Alliance;
using Pepe.Client.Services.Service.Alliance.Crate;
using Pepe.Client.Services.Service.Leaderboards.Event.Alliance;
using Pepe.Client.Services.Service.Recipe.Alliance;
using Pepe.Client.Services.Transport.Alliance;
using Pepe.Client.Services.Transport.Alliance.crate;
using Pepe.Client.Services.Transport.Data.Game.Config.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Game.Item.Crate;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using Pepe.Client.Services.Transport.Leaderboards.Event.Alliance;
using Pepe.Client.Services.Transport.Recipe.Alliance;
using Thrift.Protocol;

namespace GameServer
{
    /// <summary>
    /// An alliance is the players whose alliance model (one TPlayerAlliance per player, kept with its state once they
    /// leave or are kicked) names it as joined. Each member's model holds the alliance's settings, its members
    /// (TAlliancePlayer with their roles: the founder leads, and when the leader goes the first member left) and the
    /// scores its members made in its events (TAllianceEvent: the alliance crate events, the alliance's event
    /// leaderboards), the same in every member's. An alliance crate event of the game items runs as
    /// <c>data/alliance-events.json</c> schedules it: again every period from its start, its claim date ClaimAfter into
    /// each round; a member gets the round's event, and each reward that its RewardScoreMap names scores its points.
    /// </summary>
    public static class Alliance
    {
        private const string EventsFile = "alliance-events.json";

        private sealed class CrateEventSchedule
        {
            public string Id;
            public long Start;
            public long Period;
            public long ClaimAfter;
            public Dictionary<string, int> RewardScoreMap = new Dictionary<string, int>();
        }

        public static void Register(Server server)
        {
            State state = server.State;
            // A player in an alliance can't found another: refused before the recipe takes its cost.
            server.Handle<ProcessCreateAllianceRecipe>(call =>
            {
                if (IsMember(Of(call.Player))) throw new ServiceError(TECustomErrorType.ALLIANCE_ALREADY_A_MEMBER, "already in an alliance");
                return Recipes.Process<TCreateAllianceRecipe>(call, call.Get<TCreateAllianceRecipeRequest>().RecipeId, null);
            });
            Recipes.Effect<TCreateAllianceRecipe>((call, recipe, target) => call.Changed(Create(server, call.Player, call.Get<TCreateAllianceRecipeRequest>())));
            server.Handle<ListRecommendedAlliances>(call => Search(server, call.Player, null));
            server.Handle<SearchAlliances>(call => Search(server, call.Player, call.Get<TSearchAllianceRequest>().Query ?? string.Empty));
            server.Handle<JoinAlliance>(call => Changed(call, Join(server, call.Player, call.Get<TJoinAllianceRequest>().AllianceId)));
            server.Handle<LeaveAlliance>(call => Changed(call, Leave(server, call.Player, TEStateInAlliance.TIA_LEFT)));
            server.Handle<KickPlayer>(call => Changed(call, Kick(server, call.Player, call.Get<TKickMemberAllianceRequest>().MemberToKickId)));

            // An alliance crate event's crate: the one of the highest tier that the alliance's score reached, once the
            // score reached the last tier or the event's claim date came; claimed once, its reward given as drops.
            server.Handle<ClaimAllianceCrate>(call =>
            {
                string id = call.Get<TClaimAllianceCrateRequest>().PlayerAllianceCrateEventId;
                var crateEvent = Models.PlayerItem(call.Player, id) as TPlayerAllianceCrateLiveOpsEvent;
                if (crateEvent == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no alliance crate event " + id);
                if (crateEvent.ClaimState == TEAllianceCrateClaimState.Claimed) throw new ServiceError(TECustomErrorType.CRATE_ALREADY_OPENED, "claimed already");
                var tiers = Models.GameItem<TAllianceCrateLiveOpsEvent>(server.Content, crateEvent.LiveopsEventId).RewardCrateReferences;
                TPlayerAlliance alliance = Of(call.Player);
                int score = IsMember(alliance) ? Scores(alliance, crateEvent.LiveopsEventId).Sum(s => s.Score) : 0;
                int reached = tiers.Keys.Where(t => t <= score).DefaultIfEmpty(-1).Max();
                if (reached < 0 || score < tiers.Keys.Max() && state.Now() < crateEvent.ClaimDate)
                {
                    throw new ServiceError(TECustomErrorType.CRATE_NOT_READY, "score " + score + " of " + tiers.Keys.Max());
                }

                crateEvent.ClaimState = TEAllianceCrateClaimState.Claimed;
                call.Changed(crateEvent);
                TCrate crate = Models.GameItem<TCrate>(server.Content, tiers[reached]);
                return new TClaimAllianceCrateResponse { ItemDrops = Models.GiveReward(call, crate.RewardReference) };
            });

            // Each member's points in the alliance's event, best first, up to the count asked for.
            server.Handle<GetAllianceIndividualContribution>(call =>
            {
                var request = call.Get<TGetAllianceIndividualContributionRequest>();
                List<Account> members = Members(state, request.AllianceId);
                if (members.Count == 0) throw new ServiceError(TECustomErrorType.ALLIANCE_NOT_FOUND, "no alliance " + request.AllianceId);
                List<TPlayerScore> scores = Scores(Of(members[0]), request.InstanceId);
                List<TLeaderboardEventPlayerInformation> competitors = members
                    .Select(a => new TLeaderboardEventPlayerInformation
                    {
                        PlayerId = a.Owner,
                        PlayerName = a.Name,
                        PlayerTitle = a.ActiveTitle,
                        PlayerLevel = Handlers.Level(a),
                        Score = scores.Where(s => s.Id == a.Owner).Sum(s => s.Score)
                    })
                    .OrderByDescending(c => c.Score).Take(request.Count).ToList();
                // Places are sent from 0, as the client counts them (it shows the first as 1).
                for (int i = 0; i < competitors.Count; i++) competitors[i].Position = i;
                return new TGetAllianceIndividualContributionResponse { Competitors = competitors };
            });
            Chat.Register(server);
        }

        /// <summary>
        /// Gives the player, while a member, the round running now of each alliance crate event (the round in its id,
        /// the last round's taken away); the first member to get a round starts the alliance's scores in it afresh.
        /// A reward, where given, scores the points that the event's RewardScoreMap names for it until the claim date.
        /// </summary>
        public static void CrateEvents(Call call, string rewardId = null)
        {
            TPlayerAlliance alliance = Of(call.Player);
            if (!IsMember(alliance)) return;
            long now = call.Server.State.Now();
            var events = (List<TPlayerAllianceCrateLiveOpsEvent>)Models.List(call.Player.Models, typeof(TPlayerAllianceCrateLiveOpsEvent), true);
            foreach (CrateEventSchedule schedule in call.Server.Content.Read<List<CrateEventSchedule>>(EventsFile).Where(s => s.Start <= now))
            {
                long round = (now - schedule.Start) / schedule.Period, start = schedule.Start + round * schedule.Period;
                string id = "pace_" + schedule.Id + "_" + round;
                TPlayerAllianceCrateLiveOpsEvent playerEvent = events.Find(e => e.Id == id);
                bool afresh = playerEvent == null && !Members(call.Server.State, alliance.AllianceId).Any(m => Models.PlayerItem(m, id) != null);
                TAllianceEvent shared = Event(call.Server, alliance.AllianceId, schedule.Id, afresh);
                if (playerEvent == null)
                {
                    events.FindAll(e => e.LiveopsEventId == schedule.Id).ForEach(call.Remove);
                    playerEvent = new TPlayerAllianceCrateLiveOpsEvent
                    {
                        Id = id, LiveopsEventId = schedule.Id, StartDate = start, StartedDate = now, ClaimDate = start + schedule.ClaimAfter, EndDate = start + schedule.Period
                    };
                    events.Add(playerEvent);
                }

                int points;
                if (rewardId != null && now < playerEvent.ClaimDate && schedule.RewardScoreMap.TryGetValue(rewardId, out points))
                {
                    TPlayerScore score = shared.PlayersScore.Find(s => s.Id == call.Player.Owner);
                    if (score == null) shared.PlayersScore.Add(score = new TPlayerScore { Id = call.Player.Owner });
                    score.Name = call.Player.Name;
                    score.Level = Handlers.Level(call.Player);
                    score.Score += points;
                }

                playerEvent.State = now < playerEvent.ClaimDate ? TELiveOpsEventState.STARTED : TELiveOpsEventState.CLAIM;
                call.Changed(playerEvent);
                call.Changed(alliance);
            }
        }

        /// <summary>The alliance's event of that id, the same in every member's model (made, or made afresh, with no scores).</summary>
        private static TAllianceEvent Event(Server server, string allianceId, string eventId, bool afresh)
        {
            Update(server, allianceId);
            List<TAllianceEvent> events = Of(Members(server.State, allianceId)[0]).Events;
            if (afresh) events.RemoveAll(e => e.LiveOpsEventIdentifier == eventId);
            TAllianceEvent found = events.Find(e => e.LiveOpsEventIdentifier == eventId);
            if (found == null) events.Add(found = new TAllianceEvent { LiveOpsEventIdentifier = eventId, PlayersScore = new List<TPlayerScore>() });
            return found;
        }

        /// <summary>The player's alliance model; null before the player's first alliance.</summary>
        public static TPlayerAlliance Of(Account player)
        {
            var models = Models.List(player.Models, typeof(TPlayerAlliance), false);
            return models == null ? null : models.Cast<TPlayerAlliance>().FirstOrDefault();
        }

        /// <summary>The members of the alliance, in the order the server registered them.</summary>
        public static List<Account> Members(State state, string allianceId)
        {
            return state.Accounts.Where(a => IsMember(Of(a)) && Of(a).AllianceId == allianceId).ToList();
        }

        /// <summary>The alliances the server holds, as the search lists them: with the query, those whose name holds it; without, those the player may join.</summary>
        public static TListSearchAlliancesResponse Search(Server server, Account player, string query)
        {
            TPlayerAlliance own = Of(player);
            var found = server.State.Accounts.Where(a => IsMember(Of(a))).GroupBy(a => Of(a).AllianceId)
                .Where(members => query != null
                    ? Of(members.First()).Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0
                    : !(IsMember(own) && own.AllianceId == members.Key) && members.Count() < MaxSize(server.Content))
                .Select(members =>
                {
                    TPlayerAlliance alliance = Of(members.First());
                    return new TSearchAlliance
                    {
                        Id = alliance.AllianceId,
                        Name = alliance.Name,
                        Description = alliance.Description,
                        MinimumEntryLevel = alliance.MinimumEntryLevel,
                        RequiredTrophies = alliance.MinimumTrophyCount,
                        NumberOfPlayers = members.Count(),
                        PlayerTrophiesSum = members.Sum(a => Trophies(server.Content, a)),
                        Palette = alliance.FlagPaletteId,
                        Source = alliance.FlagSourceId,
                        Policy = TEAlliancePolicy.TIE_OPEN
                    };
                });
            return new TListSearchAlliancesResponse { SearchedAllianceList = found.ToList() };
        }

        /// <summary>The player joins the alliance, which must have room and admit the player's level and trophies.</summary>
        public static TPlayerAlliance Join(Server server, Account player, string allianceId)
        {
            List<Account> members = Members(server.State, allianceId);
            if (members.Count == 0) throw new ServiceError(TECustomErrorType.ALLIANCE_NOT_FOUND, "no alliance " + allianceId);
            TPlayerAlliance model = Of(player), alliance = Of(members[0]);
            if (IsMember(model)) throw new ServiceError(TECustomErrorType.ALLIANCE_ALREADY_A_MEMBER, "already in an alliance");
            if (members.Count >= MaxSize(server.Content)) throw new ServiceError(TECustomErrorType.ALLIANCE_IS_FULL, allianceId + " is full");
            if (Handlers.Level(player) < alliance.MinimumEntryLevel) throw new ServiceError(TECustomErrorType.PLAYER_BELOW_MIN_LEVEL, "level too low");
            if (Trophies(server.Content, player) < alliance.MinimumTrophyCount) throw new ServiceError(TECustomErrorType.ALLIANCE_NOT_AVAILABLE, "too few trophies");
            model = model ?? (TPlayerAlliance)Models.Add(player, typeof(TPlayerAlliance), alliance.ItemId);
            model.AllianceId = alliance.AllianceId;
            model.Name = alliance.Name;
            model.Description = alliance.Description;
            model.FlagSourceId = alliance.FlagSourceId;
            model.FlagPaletteId = alliance.FlagPaletteId;
            model.MinimumEntryLevel = alliance.MinimumEntryLevel;
            model.MinimumTrophyCount = alliance.MinimumTrophyCount;
            model.Players = alliance.Players;
            model.State = TEStateInAlliance.TIA_JOINED;
            model.Quantity = 1;
            Update(server, allianceId);
            return model;
        }

        /// <summary>A new alliance of the request's settings, the player its one member and leader.</summary>
        private static TPlayerAlliance Create(Server server, Account player, TCreateAllianceRecipeRequest request)
        {
            TPlayerAlliance model = Of(player) ?? (TPlayerAlliance)Models.Add(player, typeof(TPlayerAlliance), request.AllianceId);
            model.ItemId = request.AllianceId;
            model.AllianceId = "alliance_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            model.Name = request.AllianceName;
            model.Description = request.AllianceDescription;
            model.FlagSourceId = request.Source;
            model.FlagPaletteId = request.Palette;
            model.MinimumEntryLevel = request.MinimumLevel;
            model.MinimumTrophyCount = request.MinimumTrophyCount;
            model.Players = new List<TAlliancePlayer>();
            model.Events = new List<TAllianceEvent>();
            model.State = TEStateInAlliance.TIA_JOINED;
            model.Quantity = 1;
            Update(server, model.AllianceId);
            return model;
        }

        /// <summary>The player leaves the alliance, having left or been kicked.</summary>
        private static TPlayerAlliance Leave(Server server, Account player, TEStateInAlliance how)
        {
            TPlayerAlliance model = Of(player);
            if (!IsMember(model)) throw new ServiceError(TECustomErrorType.ALLIANCE_PLAYER_IS_NOT_MEMBER, "in no alliance");
            model.State = how;
            Update(server, model.AllianceId);
            return model;
        }

        /// <summary>The alliance's leader or an officer kicks another member out; the kicker's model comes back.</summary>
        public static TPlayerAlliance Kick(Server server, Account player, string memberId)
        {
            TPlayerAlliance model = Of(player);
            TAlliancePlayer self = IsMember(model) ? model.Players.Find(p => p.Id == player.Owner) : null;
            if (self == null || self.Role != TERoleInAlliance.TIRIA_LEADER && self.Role != TERoleInAlliance.TIRIA_OFFICER)
            {
                throw new ServiceError(TECustomErrorType.ALLIANCE_USER_IS_NOT_ADMIN, "not the alliance's leader");
            }

            if (memberId == player.Owner) throw new ServiceError(TECustomErrorType.ALLIANCE_INVALID_KICK, "can't kick oneself");
            Account member = Members(server.State, model.AllianceId).Find(a => a.Owner == memberId);
            if (member == null) throw new ServiceError(TECustomErrorType.ALLIANCE_PLAYER_NOT_FOUND, "no member " + memberId);
            Leave(server, member, TEStateInAlliance.TIA_KICKED);
            return model;
        }

        /// <summary>Every member's model gets the alliance's members as they are now, and its events' scores.</summary>
        private static void Update(Server server, string allianceId)
        {
            List<Account> members = Members(server.State, allianceId);
            if (members.Count == 0) return;
            TPlayerAlliance first = Of(members[0]);
            List<TAlliancePlayer> before = first.Players ?? new List<TAlliancePlayer>();
            List<TAlliancePlayer> players = members.Select(a => new TAlliancePlayer
            {
                Id = a.Owner,
                Name = a.Name,
                ActiveTitle = a.ActiveTitle,
                Level = Handlers.Level(a),
                Trophies = Trophies(server.Content, a),
                Role = before.Where(p => p.Id == a.Owner).Select(p => p.Role).DefaultIfEmpty(TERoleInAlliance.TIRIA_MEMBER).First()
            }).ToList();
            if (!players.Any(p => p.Role == TERoleInAlliance.TIRIA_LEADER)) players[0].Role = TERoleInAlliance.TIRIA_LEADER;
            List<TAllianceEvent> events = first.Events ?? new List<TAllianceEvent>();
            foreach (Account member in members)
            {
                Of(member).Players = players;
                Of(member).Events = events;
            }
        }

        /// <summary>The members' scores in the alliance's event of that id; none before the first.</summary>
        private static List<TPlayerScore> Scores(TPlayerAlliance alliance, string eventId)
        {
            TAllianceEvent found = (alliance.Events ?? new List<TAllianceEvent>()).Find(e => e.LiveOpsEventIdentifier == eventId);
            return found == null ? new List<TPlayerScore>() : found.PlayersScore;
        }

        private static TBase Changed(Call call, object model)
        {
            call.Changed(model);
            return null;
        }

        public static bool IsMember(TPlayerAlliance model)
        {
            return model != null && !string.IsNullOrEmpty(model.AllianceId) && model.State == TEStateInAlliance.TIA_JOINED;
        }

        /// <summary>The most members an alliance holds (the alliance config of the game items; no limit without one).</summary>
        private static int MaxSize(Content content)
        {
            TAllianceConfig config = Models.GameItems(content).OfType<TAllianceConfig>().FirstOrDefault();
            return config == null ? int.MaxValue : config.MaxAllianceSize;
        }

        /// <summary>How many trophies (the currency that behaves as such) the player holds.</summary>
        private static int Trophies(Content content, Account player)
        {
            return Models.GameItems(content).OfType<TCurrency>().Where(c => c.CurrencyBehaviour == TECurrencyBehaviour.TROPHY).Sum(c => Models.Quantity(player, c.Id));
        }
    }
}
