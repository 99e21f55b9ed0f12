// Stand-in for the game's server: the player's quests (daily, side, event) and goals (achievements, repeatable goals), and claiming them.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Goal.Achievement;
using Pepe.Client.Services.Service.Goal.Repeatable;
using Pepe.Client.Services.Service.Quest;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Item.Goal;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Goals.V1;
using Pepe.Client.Services.Transport.Quests;
using Pepe.Client.Services.Transport.quests;

namespace GameServer
{
    /// <summary>
    /// The quests of <c>data/quests.json</c>: each UTC day a player gets its daily quests afresh (their header is done
    /// when all of them are claimed); a new player also gets the first side quest of each priority, and claiming one
    /// brings the next side quest of that priority in the data. The quest events of the data and their quests come to the player the
    /// first time it asks. Claiming a claimable quest or goal gives its rewards and marks it claimed; a claimed one again is the
    /// client's "already claimed".
    /// </summary>
    public static class Goals
    {
        private const string QuestsFile = "quests.json";

        public static void Register(Server server)
        {
            State state = server.State;
            server.Handle<GetDailyQuests>(call =>
            {
                Account player = Given(call);
                return new TGetDailyQuestsResponse
                {
                    DailyQuests = player.DailyQuests,
                    DailyQuestHeader = player.DailyQuestHeader,
                    Timestamp = state.Now(),
                    NextResetTime = new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeMilliseconds()
                };
            });
            server.Handle<GetQuests>(call => new TGetQuestsResponse { SideQuests = Given(call).SideQuests, Timestamp = state.Now() });
            // The quest events of the data, each running again every Duration from its dates, and the player's quests in
            // them: given once, the first time the player asks; those of the data's headers are the events' bonus quests.
            server.Handle<GetEventQuests>(call =>
            {
                long now = state.Now();
                var data = call.Server.Content.Read<TGetEventQuestsResponse>(QuestsFile);
                if (call.Player.EventQuests.Count == 0) call.Player.EventQuests = data.EventQuestInfos.Concat(data.HeaderEventQuestInfos).ToList();
                foreach (TQuestLiveOpsEvent quests in data.EventQuests)
                {
                    long shift = Math.Max(0, (now - quests.StartDate) / quests.Duration) * quests.Duration;
                    quests.StartDate += shift;
                    quests.ClaimDate += shift;
                    quests.EndDate += shift;
                }

                List<string> headers = data.HeaderEventQuestInfos.Select(q => q.QuestIdentifer).ToList();
                return new TGetEventQuestsResponse
                {
                    EventQuests = data.EventQuests,
                    EventQuestInfos = call.Player.EventQuests.Where(q => !headers.Contains(q.QuestIdentifer)).ToList(),
                    HeaderEventQuestInfos = call.Player.EventQuests.Where(q => headers.Contains(q.QuestIdentifer)).ToList(),
                    Timestamp = now
                };
            });

            server.Handle<ClaimDailyQuest>(call =>
            {
                Account player = Given(call);
                string id = call.Get<TClaimDailyQuestRequest>().DailyQuestId;
                Claim(call, id == player.DailyQuestHeader.QuestIdentifer ? player.DailyQuestHeader : player.DailyQuests.Find(q => q.QuestIdentifer == id), id);
                TQuestInfo header = player.DailyQuestHeader;
                header.CurrentProgress = player.DailyQuests.Count(q => q.QuestState == TEQuestState.CLAIMED);
                if (header.QuestState == TEQuestState.AVAILABLE && header.CurrentProgress >= header.RequiredProgress) header.QuestState = TEQuestState.CLAIMABLE;
                return null;
            });
            server.Handle<ClaimQuest>(call =>
            {
                string id = call.Get<TClaimQuestRequest>().QuestId;
                List<TQuestInfo> quests = Given(call).SideQuests;
                TQuestInfo quest = quests.Find(q => q.QuestIdentifer == id);
                if (quest == null) return ClaimEventQuest(call, id);
                Claim(call, quest, id);
                List<TQuestInfo> chain = call.Server.Content.Read<TGetQuestsResponse>(QuestsFile).SideQuests;
                TQuestInfo next = chain.Skip(chain.FindIndex(q => q.QuestIdentifer == id) + 1).FirstOrDefault(q => q.Priority == quest.Priority);
                if (next != null) quests[quests.IndexOf(quest)] = next;
                return new TClaimQuestResponse { NextQuest = next };
            });

            server.Handle<ClaimAchievement>(ClaimGoal);
            server.Handle<ClaimRepeatableGoal>(ClaimGoal);
        }

        /// <summary>The call's player, with today's daily quests (and, the first time, the side quests) given.</summary>
        private static Account Given(Call call)
        {
            Account player = call.Player;
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            if (player.DailyQuestsDay == today) return player;
            var daily = call.Server.Content.Read<TGetDailyQuestsResponse>(QuestsFile);
            player.DailyQuestHeader = daily.DailyQuestHeader;
            player.DailyQuests = daily.DailyQuests;
            if (player.DailyQuestsDay == null)
            {
                player.SideQuests = call.Server.Content.Read<TGetQuestsResponse>(QuestsFile).SideQuests.GroupBy(q => q.Priority).Select(g => g.First()).ToList();
            }
            player.DailyQuestsDay = today;
            return player;
        }

        /// <summary>An event quest of the player claimed; each bonus quest counts the other quests claimed, and is claimable once they reach it.</summary>
        private static TClaimQuestResponse ClaimEventQuest(Call call, string id)
        {
            List<TQuestInfo> quests = call.Player.EventQuests;
            Claim(call, quests.Find(q => q.QuestIdentifer == id), id);
            List<string> headers = call.Server.Content.Read<TGetEventQuestsResponse>(QuestsFile).HeaderEventQuestInfos.Select(q => q.QuestIdentifer).ToList();
            foreach (TQuestInfo header in quests.Where(q => headers.Contains(q.QuestIdentifer)))
            {
                header.CurrentProgress = quests.Count(q => !headers.Contains(q.QuestIdentifer) && q.QuestState == TEQuestState.CLAIMED);
                if (header.QuestState == TEQuestState.AVAILABLE && header.CurrentProgress >= header.RequiredProgress) header.QuestState = TEQuestState.CLAIMABLE;
            }

            return new TClaimQuestResponse();
        }

        private static void Claim(Call call, TQuestInfo quest, string id)
        {
            if (quest == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no quest " + id);
            if (quest.QuestState == TEQuestState.CLAIMED) throw new ServiceError(TECustomErrorType.QUEST_ALREADY_CLAIMED, "quest " + id + " claimed already");
            if (quest.QuestState != TEQuestState.CLAIMABLE) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "quest " + id + " is not done");
            foreach (TItemDrop reward in quest.Rewards) Models.Give(call, reward.ItemId, reward.Amount);
            quest.QuestState = TEQuestState.CLAIMED;
            call.Player.ClaimedQuests.Add(quest.Title);
        }

        /// <summary>An achievement or a repeatable goal of the player's models (TPlayerGoal) claimed: its rewards are the drops.</summary>
        private static TClaimGoalResponse ClaimGoal(Call call)
        {
            string id = call.Get<TClaimGoalRequest>().GoalId;
            var goal = Models.PlayerItem(call.Player, id) as TPlayerGoal;
            if (goal == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no goal " + id);
            if (goal.State == TEGoalState.CLAIMED) throw new ServiceError(TECustomErrorType.QUEST_ALREADY_CLAIMED, "goal " + id + " claimed already");
            if (goal.State != TEGoalState.CLAIMABLE) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "goal " + id + " is not done");
            foreach (TItemDrop reward in goal.Rewards) Models.Give(call, reward.ItemId, reward.Amount);
            goal.State = TEGoalState.CLAIMED;
            call.Changed(goal);
            return new TClaimGoalResponse { ItemDrops = goal.Rewards };
        }
    }
}
