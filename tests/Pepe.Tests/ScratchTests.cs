using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using Xunit;
using Xunit.Abstractions;

namespace Pepe.Tests
{
    [Collection("Engine")]
    public class ScratchTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;
        private readonly ITestOutputHelper _out;
        public ScratchTests(GameFixture game, ITestOutputHelper o) { _game = game; _out = o; }

        [Fact]
        public void All()
        {
            var inbox = ServiceFactory.Instance.Resolve<InboxFacade>();
            InboxContainer c = null;
            inbox.GetMessages(x => c = x);
            Assert.True(_game.RunUntil(() => c != null), "no inbox");
            _out.WriteLine("inbox " + string.Join(",", c.Items.Select(i => i.Id + ":" + i.MessageStatus + ":" + i.ClaimableItems.Count)));
            var m = c.Items.First(i => i.ClaimableItems.Count > 0);
            inbox.ReadMessage(m);
            Assert.True(_game.RunUntil(() => m.MessageStatus == EInboxMessageStatus.Read), "not read");
            bool ok = false, err = false;
            inbox.Claim(m, d => ok = true, () => err = true);
            Assert.True(_game.RunUntil(() => ok || err), "no claim"); _out.WriteLine("claim ok=" + ok);
            ok = false; err = false;
            inbox.Claim(m, d => ok = true, () => err = true);
            Assert.True(_game.RunUntil(() => ok || err), "no claim2"); _out.WriteLine("claim2 ok=" + ok + " err=" + err);

            var goals = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            _out.WriteLine("daily " + string.Join(",", goals.AllDailyGoalsCached.Select(g => g.UniqueId + ":" + g.State)));
            _out.WriteLine("quests " + string.Join(",", goals.QuestsCached.Select(g => g.UniqueId + ":" + g.State)));
            var q = goals.NonHeaderDailyGoalsCached.First(g => g.State == EGoalQuestState.Claimable);
            bool done = false;
            goals.Claim(q, n => done = true);
            Assert.True(_game.RunUntil(() => done), "daily claim");
            _out.WriteLine("after daily " + string.Join(",", goals.AllDailyGoalsCached.Select(g => g.UniqueId + ":" + g.State)));
            var sq = goals.QuestsCached.First(g => g.State == EGoalQuestState.Claimable);
            DailyGoalOrQuestInfo next = null; done = false;
            goals.Claim(sq, n => { next = n; done = true; });
            Assert.True(_game.RunUntil(() => done), "quest claim");
            _out.WriteLine("next " + next?.UniqueId + " quests " + string.Join(",", goals.QuestsCached.Select(g => g.UniqueId + ":" + g.State)));

            var lb = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
            _out.WriteLine("lb init " + lb.Initialized + " leagues " + lb.HasLeagues() + " league " + lb.PlayerLeagueId + " payout " + lb.GetPayoutTime(out bool cp) + " " + cp);
            LeaderboardRewardsInfo r = null;
            lb.GetRewards(null, x => r = x);
            Assert.True(_game.RunUntil(() => r != null), "rewards");
            _out.WriteLine("rewards " + r.Rewards.Count);

            var ev = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
            var list = new List<EventLeaderboardInfo>();
            ev.GetEventLeaderboards(list, true);
            _game.RunUntil(() => { ev.GetEventLeaderboards(list, true); return list.Count > 1; });
            _out.WriteLine("events " + string.Join(",", list.Select(i => i.InstanceId + ":" + i.State + ":" + (i.Config != null))));

            var lo = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            _game.RunUntil(() => lo.GetPlayerEvents().Count > 0, 5);
            _out.WriteLine("liveops " + string.Join(",", lo.GetPlayerEvents().Select(e => e.ItemId + ":" + e.GetCurrentState())));
            var gf = ServiceFactory.Instance.Resolve<GoalFacade>();
            _out.WriteLine("goals " + gf.Goals.Count() + " ach " + gf.Achievements.Count());
        }
    }
}
