using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Messaging;
using GameServer;
using Start;
using UnityEngine;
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

        public GameFixture()
        {
            EngineLoop.Reset();
            MessageRouter.Reset();
            // The chat facade keeps the chat services of the process's first game for the process's life: each fixture's game is a new one.
            foreach (string cache in new[] { "_cachedChatService", "_cachedChatStorageService" })
            {
                typeof(ChatFacade).GetField(cache, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }

            EngineLoop.DataFolder = Path.Combine(_folder, "run");
            Server = new Server(GameServer.Program.FindDataFolder(), Path.Combine(_folder, "gameserver.json"), TextWriter.Null);
            Server.Start(0);
            GameStart.UseServer(Server.Endpoint, Server.Certificate);
            MessageRouter.AddGlobalListener(Messages.Add);
            GameStart.Launch(false);
            if (!EngineLoop.RunUntil(() => GameStart.AtHome, 120)) throw new TimeoutException("home state not reached; game state " + GameStart.CurrentState);
        }

        public Server Server { get; private set; }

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

        public void Dispose()
        {
            EngineLoop.Reset();
            MessageRouter.Reset();
            EngineLoop.DataFolder = null;
            Server.Dispose();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }
    }
}
