using System;
using System.IO;
using Branevia.Messaging;
using Branevia.Pepe.Core;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.UI.Base;
using GameServer;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The program as it starts: the first scene's component through loading to the home state, against the game
    /// server stand-in on a free loopback port; and the age gate that decides before it where it applies.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pepe-start-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            EngineLoop.Reset();
            MessageRouter.Reset();
            EngineLoop.DataFolder = Path.Combine(_folder, "run");
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            MessageRouter.Reset();
            EngineLoop.DataFolder = null;
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private Server StartServer()
        {
            var server = new Server(GameServer.Program.FindDataFolder(), Path.Combine(_folder, "gameserver.json"), TextWriter.Null);
            server.Start(0);
            GameStart.UseServer(server.Endpoint, server.Certificate);
            return server;
        }

        [Fact]
        public void TheGameLoadsToItsHomeStateWithThePlayerThatTheServerRegistered()
        {
            using (Server server = StartServer())
            {
                GameStart.Launch(false);

                Assert.True(EngineLoop.RunUntil(() => GameStart.AtHome, 120), "home state not reached; game state " + GameStart.CurrentState);
                Account registered = Assert.Single(server.State.Accounts);
                Assert.Equal(registered.Owner, AccountSystem.Instance.Owner);
                Assert.Equal(registered.Name, AccountSystem.Instance.Name);
            }
        }

        [Fact]
        public void TheAgeGateResetsASavedAgeUnder13AndShowsTooYoungToPlayAndLetsThirteenOnToTheInitialization()
        {
            // The saved age is kept per environment, the server's.
            using Server server = StartServer();
            AgeGateInitializer.SelectedAge = 12;
            GameStart.Launch(true);
            Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("TOO_YOUNG_TO_PLAY"), 5));
            Assert.Equal(0, AgeGateInitializer.SelectedAge);

            EngineLoop.Reset();
            AgeGateInitializer.SelectedAge = 13;
            GameStart.Launch(true);
            // The rest of the game is not under test here: the initialization scene holds nothing.
            SceneManager.RegisterScene("scene_initialization", () => { });
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetSceneByName("scene_initialization").isLoaded, 5));
            Assert.Equal(13, AgeGateInitializer.SelectedAge);
        }
    }
}
