using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Branevia.Pepe.Battle.Model;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.UI.NewPrank;
using Branevia.Pepe.Business.UI.NewPrank.TextFeedback;
using Branevia.Pepe.Business.UI.TopBar;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using GameServer;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Executor;
using Start;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The game started once for the job tests of a class (IClassFixture): the game server stand-in on a free
    /// loopback port, the game from its first scene to its home state, a new player registered. Every message that
    /// the game raises from its start on is kept in <see cref="Messages"/>.
    /// </summary>
    public class GameFixture : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pepe-game-" + Guid.NewGuid().ToString("N"));

        public GameFixture() : this(null)
        {
        }

        /// <summary>
        /// The game started for a new player that <paramref name="registered"/> changes on the server before the game reads
        /// its models; a job's test plays after the tutorial, so the player's tutorial steps are done first, unless not
        /// <paramref name="tutorialDone"/>.
        /// </summary>
        protected GameFixture(Action<Account> registered, bool tutorialDone = true)
        {
            EngineLoop.DataFolder = Path.Combine(_folder, "run");
            Server = new Server(GameServer.Program.FindDataFolder(), Path.Combine(_folder, "gameserver.json"), TextWriter.Null);
            Server.Start(0);
            Restart(Server, !tutorialDone ? registered : player =>
            {
                foreach (var step in player.Models.PlayerTutorialStepListResponse.PlayerTutorialStepList) step.Started = step.Completed = true;
                registered?.Invoke(player);
            });
        }

        public Server Server { get; private set; }

        /// <summary>The folder of this fixture's files: the game's data folder (run/) and the server's state (gameserver.json).</summary>
        public string Folder
        {
            get { return _folder; }
        }

        /// <summary>
        /// Starts the game from its first scene against the server, to its home state, as a new process would: the
        /// engine, the messages, the client library's request queue, the static content manager and the battle data read
        /// from its folder hold nothing of an earlier game in this process. A player that the server registers on the
        /// way is changed by <paramref name="registered"/>, where given, before the game reads its models.
        /// </summary>
        public void Restart(Server server, Action<Account> registered = null)
        {
            Stop();
            // A process starts the game once: what the game's own reset clears (PepeSceneManager.ResetGame) starts afresh, and
            // the chat services that the chat facade keeps for the process's life.
            RecipeChecker.Reset();
            typeof(PepeStaticContentManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(PrankDataProviderFactory).GetField("_dataProvider", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The event points' feedback, over the event leaderboard facade of its game, and the dispatcher that it listens to.
            foreach (Type single in new[] { typeof(RewardDropFeedback), typeof(EventLeaderboardDeltaDispatcher) })
            {
                single.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }

            foreach (string chat in new[] { "_cachedChatService", "_cachedChatStorageService" })
            {
                typeof(ChatFacade).GetField(chat, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }

            GameStart.UseServer(server.Endpoint, server.Certificate);
            MessageRouter.AddGlobalListener(Messages.Add);
            GameStart.Launch(false);
            if (registered != null)
            {
                if (!EngineLoop.RunUntil(() => server.State.Accounts.Count > 0, 60)) throw new TimeoutException("no player registered; " + Waiting());
                server.Change(() => registered(server.State.Accounts[0]));
            }

            if (!EngineLoop.RunUntil(() => GameStart.AtHome, 120)) throw new TimeoutException("home state not reached; " + Waiting());
        }

        /// <summary>What the game waits on: its state, its login's, and the client library's request queue (held while suspended, as after a 401).</summary>
        private static string Waiting()
        {
            var facade = (PepeServiceFacade)PepePlatformFacade.Instance();
            Func<string, object> field = name => typeof(PepeServiceFacade).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(facade);
            Func<string, string> paths = name => string.Join(", ", ((IEnumerable<Request>)field(name)).Select(request => request.ServicePath));
            return "game state " + GameStart.CurrentState + ", account " + AccountSystem.Instance.State + ", request queue "
                + ((bool)field("_suspended") ? "held" : "running") + ", sent: [" + paths("_inFlightQueued") + "], queued: [" + paths("_queue") + "]";
        }

        /// <summary>Stops the game of the test run, if any.</summary>
        private static void Stop()
        {
            // Every scheduler of an earlier game listens to the per-frame update, which outlives the game, not only the
            // one the services hold now (a start, the game's own reset and a test's forget theirs): it would run its
            // actions (the crate delivery's refresh, ...) in the next game, before that one has logged in.
            var listeners = (List<Delegate>)typeof(UnityEventBase).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(EventProxy.OnUpdate);
            foreach (ActionScheduler scheduler in listeners.Select(listener => listener.Target).OfType<ActionScheduler>().ToList()) scheduler.Dispose();
            // The requests still queued or on their way go, as on a restart of the game.
            ((PepeServiceFacade)PepePlatformFacade.Instance()).Reset();
            EngineLoop.Reset();
            MessageRouter.Reset();
            // The login and the services, which outlive the scenes too, cleared as the game's own reset
            // (PepeSceneManager.ResetGame) clears them.
            AccountSystem.Instance.Reset();
            ServiceFactory.Instance.Reset();
        }

        /// <summary>The messages the game raised, oldest first.</summary>
        public List<object> Messages { get; } = new List<object>();

        /// <summary>The player the game plays, as the server holds it.</summary>
        public Account Player
        {
            get { return Server.State.Accounts[0]; }
        }

        /// <summary>Runs frames until the condition holds; false when it doesn't within the seconds.</summary>
        public bool RunUntil(Func<bool> done, float seconds = 10)
        {
            return EngineLoop.RunUntil(done, seconds);
        }

        /// <summary>True when no request of the game waits in the platform's queue or for its answer.</summary>
        public bool RequestsAnswered
        {
            get
            {
                var facade = PepePlatformFacade.Instance();
                return new[] { "_queue", "_inFlightQueued" }.All(name => !((System.Collections.IEnumerable)typeof(PepeServiceFacade).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(facade)).Cast<object>().Any());
            }
        }

        /// <summary>
        /// Plays the battle that the set-attackers screen's battle button starts, as the player would: each of the
        /// player's turns (<paramref name="turn"/> told first, with the battle's model) a defender's button and an active
        /// skill's (off its cooldown), to the battle's end, or, <paramref name="autoBattle"/>, from the first turn on by the speed
        /// button (x2) and the auto battle button, after which no turn waits for the player; with no skill of the battle
        /// unregistered, each tapped hit shown in its turn and the killing blow's text shown. Returns the battle's end.
        /// </summary>
        public EndMatchMessage PlayBattle(bool autoBattle = false, Action<PrankModel> turn = null)
        {
            int battleStart = Messages.Count;
            var unregistered = new List<string>();
            Application.LogCallback skillLog = (text, stack, type) => { if (text.Contains("not registered")) unregistered.Add(text); };
            Application.logMessageReceived += skillLog;
            Visible<ViewModel>().Single(v => v.GetType().Name == "SetAttackerPrankViewModel").SendMessage("GotoPrank");
            FieldInfo characterId = typeof(PrankCharacterButtonItemViewModel).GetField("_characterId", BindingFlags.Instance | BindingFlags.NonPublic);
            Func<int> turns = () => Messages.Skip(battleStart).OfType<WaitingSkillSelection>().Count();
            Func<EndMatchMessage> end = () => Messages.Skip(battleStart).OfType<EndMatchMessage>().SingleOrDefault();
            for (int answered = 0; end() == null; answered = turns())
            {
                Assert.True(RunUntil(() => end() != null || turns() > answered && Visible<PrankActionsItemViewModel>().Any(s => s.IsActive.Value), 30), "no turn");
                if (end() != null) break;
                PrankModel battle = Messages.OfType<PrankMaestroInitializationFinishedMessage>().Last().PrankModel;
                turn?.Invoke(battle);
                if (autoBattle)
                {
                    PrankFastForwardViewModel speed = Visible<PrankFastForwardViewModel>().Single();
                    speed.OnFastForwardClick();
                    Assert.Equal((1, 2f), (speed.FastForwardIndex.Value, Time.timeScale));
                    speed.OnAutoBattleClick();
                    Assert.True(speed.AutoBattle.Value);
                    Assert.True(RunUntil(() => end() != null, 60), "the auto battle does not end");
                    Assert.Equal(1, turns());
                    break;
                }

                PrankCharacter defender = battle.Team2.First(c => !c.IsKnockedOut);
                int health = defender.Stats.Health.CurrentValue, tapped = Messages.Count;
                CharacterStatusBarViewModel bar = Visible<CharacterStatusBarViewModel>().Single(b => b.TutorialMarker.Value == "defender_" + defender.Name.ToLower());
                float fill = bar.HealthFill.Value;
                Visible<PrankCharacterButtonItemViewModel>().Single(b => (string)characterId.GetValue(b) == defender.UniqueId).SelectCharacter();
                Visible<PrankActionsItemViewModel>().Last(s => s.IsActive.Value).OnClick();
                // The hit shows as it lands, before the next turn's skill pings its targets or the battle ends: the defender's
                // "-N" text (the killing blow's: at least the health it took), and its bar falling (a knocked out one's goes),
                // which reaches its new health by the player's next turn. A dodge deals none.
                int dealt = health - defender.Stats.Health.CurrentValue, tappedTurns = turns();
                bool text = false, falls = false;
                Func<bool> filled = () => defender.IsKnockedOut || Math.Abs(bar.HealthFill.Value - (float)defender.Stats.Health.CurrentValue / defender.Stats.Health.BaseValue) < 0.001f;
                Assert.True(dealt == 0 || RunUntil(() =>
                {
                    text |= Visible<PrankTextFeedback>().Any(t => t.TextFeedback.Value == "-" + dealt || defender.IsKnockedOut && int.TryParse(t.TextFeedback.Value, out int n) && -n >= dealt);
                    falls |= defender.IsKnockedOut || bar.HealthFill.Value < fill;
                    return text && falls || end() != null || Messages.Skip(tapped).OfType<PingPrankTargets>().Count() > 1;
                }, 30) && text && falls, "the hit does not show in its turn");
                Assert.True(RunUntil(() => filled() || end() != null || turns() > tappedTurns, 30) && (filled() || end() != null), "the bar does not reach the defender's health");
            }

            // The battle's last hit, the killing blow, shows its text before the battle's end takes the texts away.
            object[] shown = Messages.Skip(battleStart).TakeWhile(m => !(m is ResetTextFeedbackSystemMessage)).ToArray();
            HealthStatusBarMessage knockout = shown.OfType<HealthStatusBarMessage>().Last();
            Assert.Equal((0, knockout.SceneObject), (knockout.Current, shown.OfType<TextFeedbackMessageDamageFeedbackPayload>().Last().SceneObject));
            Application.logMessageReceived -= skillLog;
            Assert.Empty(unregistered);
            return end();
        }

        /// <summary>The active view models of the kind in the UI.</summary>
        private static IEnumerable<T> Visible<T>()
        {
            return UIManager.Instance.GetComponentsInChildren<T>();
        }

        public void Dispose()
        {
            Stop();
            EngineLoop.DataFolder = null;
            Server.Dispose();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }
    }
}
