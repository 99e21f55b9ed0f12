using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.COPPA;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.FileManagement.GameContent.Bundles;
using Branevia.Pepe.Core;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Service.content;
using Pepe.Client.Services.Transport.GameContentVersion;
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
                // The game's clock (not one of an earlier start) tells each change of the server's time that an answer
                // brings by its jump.
                Func<IGlobalTime> gameClock = () => ServiceFactory.Instance.HasInstance<ClientServices>() ? ServiceFactory.Instance.Resolve<ClientServices>().Get<IGlobalTime>(true) : null;
                IGlobalTime earlier = gameClock(), clock = null;
                var jumps = new List<long>();
                GameStart.Launch(false);
                Assert.True(EngineLoop.RunUntil(() => (clock = gameClock()) != null && clock != earlier, 60), "no clock");
                clock.OnGlobalTimeUpdated += jumps.Add;

                Assert.True(EngineLoop.RunUntil(() => GameStart.AtHome, 120), "home state not reached; game state " + GameStart.CurrentState);
                Account registered = Assert.Single(server.State.Accounts);
                Assert.Equal(registered.Owner, AccountSystem.Instance.Owner);
                Assert.Equal(registered.Name, AccountSystem.Instance.Name);
                Assert.Same(clock, gameClock());
                Assert.NotEmpty(jumps);
                Assert.DoesNotContain(0L, jumps);
            }
        }

        [Fact]
        public void ALoadingStepThatTheServerFailsShowsTheLoadingErrorsMessageWhoseButtonStartsTheGameAgain()
        {
            using (Server server = StartServer())
            {
                // The content list answered with a plain HTTP 500: the content's error handler tells a bundle error.
                server.Handle<GetGameContentVersionConfig>(call => throw new ServiceError(500, "failed on purpose"), true);
                GameStart.Launch(false);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("LOADING_ERROR"), 60), "no LOADING_ERROR");
                var error = UIManager.Instance.GetComponentInChildren<LoadingErrorViewModel>();
                Assert.Equal("Bundle error", error.ErrorMsgDetails.Value);

                // A retry while the server still fails: the error comes back and stays shown past the loading's end.
                error.OnClick();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.CurrentStates.Contains("LOADING_ERROR"), 60), "no LOADING_ERROR after the failed retry");
                Assert.False(EngineLoop.RunUntil(() => !UIManager.Instance.CurrentStates.Contains("LOADING_ERROR"), 5), "LOADING_ERROR cleared after the failed retry");
                error = UIManager.Instance.GetComponentInChildren<LoadingErrorViewModel>();
                Assert.Equal("Bundle error", error.ErrorMsgDetails.Value);

                Handlers.Register(server);
                error.OnClick();
                Assert.True(EngineLoop.RunUntil(() => GameStart.AtHome, 120), "home state not reached again; game state " + GameStart.CurrentState);
            }
        }

        [Fact]
        public void AnInstalledTutorialWhoseModelsFileDoesNotParseShowsTheLoadingError_AndTheRetryOnceItIsGoneInstallsItAfresh()
        {
            using (Server server = StartServer())
            {
                // The game's first start in its process: no static content manager of an earlier one. The tutorial's
                // content is installed at the server's version, but its models file does not parse.
                typeof(PepeStaticContentManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                string version = TutorialContentConstants.PersistentVersionFolder + TutorialContentConstants.VersionFilename;
                Directory.CreateDirectory(TutorialContentConstants.PersistentVersionFolder);
                Directory.CreateDirectory(TutorialContentConstants.PersistentContentFolder);
                File.WriteAllText(version, server.Content.Version("FreeToPlayTutorialV2"));
                File.WriteAllText(TutorialContentConstants.PersistentContentFolder + TutorialContentConstants.BaseFilename, "{ not json");
                GameStart.Launch(false);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("LOADING_ERROR"), 60), "no LOADING_ERROR; game state " + GameStart.CurrentState);
                Assert.Equal(EStatus.Error, ServiceFactory.Instance.Resolve<ClientServices>().Get<ITutorialService>().Status);

                // The retry once the broken install is gone: the tutorial's content is downloaded again.
                File.Delete(version);
                Directory.Delete(TutorialContentConstants.PersistentContentFolder, true);
                UIManager.Instance.GetComponentInChildren<LoadingErrorViewModel>().OnClick();
                Assert.True(EngineLoop.RunUntil(() => GameStart.AtHome, 120), "home state not reached again; game state " + GameStart.CurrentState);
                Assert.Equal(EStatus.Ready, ServiceFactory.Instance.Resolve<ClientServices>().Get<ITutorialService>().Status);
            }
        }

        [Fact]
        public void GameItemsThatDoNotConvertShowTheLoadingError_AndTheRetryOnceTheServerHoldsThemReachesHome()
        {
            using (Server server = StartServer())
            {
                // A catalogue with no rewards: the conversion stops where it looks the rewards up.
                var rewards = server.Content.GameItems.RewardListResponse;
                server.Content.GameItems.RewardListResponse = null;
                GameStart.Launch(false);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("LOADING_ERROR"), 60), "no LOADING_ERROR; game state " + GameStart.CurrentState);
                Assert.Equal(EStatus.Error, ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>().Status);

                server.Content.GameItems.RewardListResponse = rewards;
                UIManager.Instance.GetComponentInChildren<LoadingErrorViewModel>().OnClick();
                Assert.True(EngineLoop.RunUntil(() => GameStart.AtHome, 120), "home state not reached again; game state " + GameStart.CurrentState);
                Assert.Equal(EStatus.Ready, ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>().Status);
            }
        }

        [Fact]
        public void ABundleListThatTheContentServerDoesNotHoldYetShowsTheLoadingError_AndTheRetryOnceItHoldsItDownloadsItsBundles()
        {
            using (Server server = StartServer())
            using (var cdn = new Server(ContentTests.NewerData(Path.Combine(_folder, "newer-data")), Path.Combine(_folder, "cdn.json"), TextWriter.Null))
            {
                // The game's first start in its process: no static content manager of an earlier one.
                typeof(PepeStaticContentManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // The content config names the server's versions on a content server whose bundle list is another
                // version: its bundle list of this version is answered 404, the rest of the content is there.
                cdn.Start(0);
                EngineLoop.TrustedCertificates.Add(cdn.Certificate);
                server.Handle<GetGameContentVersionConfig>(call => new TGetGameContentVersionConfigResponse
                {
                    GameContentInfo = new TGameContentInfo
                    {
                        CdnPath = "127.0.0.1:" + cdn.Port + "/" + Content.CdnFolder,
                        GameContentVersion = server.Content.Types.ToDictionary(type => Enum.Parse<TEGameContentType>(type), server.Content.Version)
                    }
                }, true);
                GameStart.Launch(false);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("LOADING_ERROR"), 60), "no LOADING_ERROR; game state " + GameStart.CurrentState);
                var error = UIManager.Instance.GetComponentInChildren<LoadingErrorViewModel>();
                Assert.Equal("Bundle error", error.ErrorMsgDetails.Value);

                // The retry once the content server holds it: the bundle list of that version is downloaded, and its bundles.
                Handlers.Register(server);
                error.OnClick();
                Assert.True(EngineLoop.RunUntil(() => GameStart.AtHome, 120), "home state not reached again; game state " + GameStart.CurrentState);
                Assert.Contains(PepeStaticContentManager.Instance.GetManager<OnlineBundleContentManager>().GetContent().BundleEntryList, entry => entry.LocalPath == "scenes/prank/prank_city");
                Assert.True(EngineLoop.RunUntil(() => AssetBundleManager.Instance.Contains("scenes/prank/prank_city"), 10), "the bundles are not downloaded");
            }
        }

        [Fact]
        public void TheAgeGateResetsASavedAgeUnder13AndShowsTooYoungToPlayAndLetsThirteenPickedFromItsListOnToTheInitialization()
        {
            // The saved age is kept per environment, the server's.
            using Server server = StartServer();
            AgeGateInitializer.SelectedAge = 12;
            GameStart.Launch(true);
            Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("TOO_YOUNG_TO_PLAY"), 5));
            Assert.Equal(0, AgeGateInitializer.SelectedAge);

            // No age saved: SELECT_AGE, whose list shows "-" and the ages; the picker hands the position of the item picked.
            EngineLoop.Reset();
            GameStart.Launch(true);
            // The rest of the game is not under test here: the initialization scene holds nothing.
            SceneManager.RegisterScene("scene_initialization", () => { });
            Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("SELECT_AGE"), 5));
            var select = UIManager.Instance.GetComponentInChildren<SelectAgeViewModel>();
            string[] ages = select.GetComponentsInChildren<AgeChoiceViewModel>().Select(item => item.AgeChoice.Value).ToArray();
            Assert.Equal(new[] { "-", "1", "2" }, ages.Take(3));
            Assert.Equal(100, ages.Length);
            select.SetCurrentAge(Array.IndexOf(ages, "-"));
            Assert.False(select.IsValidAge.Value);
            select.SetCurrentAge(Array.IndexOf(ages, "13"));
            Assert.True(select.IsValidAge.Value);
            select.OnConfirmClick();
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetSceneByName("scene_initialization").isLoaded, 5));
            Assert.Equal(13, AgeGateInitializer.SelectedAge);
        }
    }
}
