using System;
using System.IO;
using Branevia.Messaging;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.PlayerProfile;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Newtonsoft.Json.Linq;
using Pepe.Client.Services.Service.Name;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.QualifiedResource.Material;
using Pepe.Client.Services.Transport.error;
using Start;
using UnityEngine;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The game settings from the home screen's header, the errors that the server answers, and the game's own links.</summary>
    [Collection("Engine")]
    public class SettingsTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        /// <summary>Each test starts at home, where the one before left it by the screens' own controls.</summary>
        public SettingsTests(GameFixture game)
        {
            _game = game;
        }

        private static T View<T>() where T : Component
        {
            return UIManager.Instance.GetComponentInChildren<T>(true);
        }

        private GameSettingsViewModel OpenSettings()
        {
            View<UIViewModel>().OnGameSettingsPressed();
            Assert.Contains("GAME_SETTINGS", UIManager.Instance.CurrentStates);
            return View<GameSettingsViewModel>();
        }

        [Fact]
        public void TheSoundButtonMutesTheGameAndTurnsItBackOnAndTheSettingIsSaved()
        {
            GameSettingsViewModel settings = OpenSettings();
            Assert.True(settings.IsSoundEnabled.Value);

            settings.HandleSoundButtonPressed();
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(ServiceFactory.Instance.Resolve<MobileFacade>().EnableSound);
            Assert.Equal(0, (int)JObject.Parse(File.ReadAllText(Path.Combine(EngineLoop.DataFolder, "PlayerPrefs.json")))["local_EnableSound"]);

            settings.HandleSoundButtonPressed();
            Assert.Equal(1f, AudioListener.volume);
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(Path.Combine(EngineLoop.DataFolder, "PlayerPrefs.json")))["local_EnableSound"]);
            settings.OnCloseButtonPressed();
        }

        [Fact]
        public void ConnectingWithNoSignedInAccountSendsNothingAndGivesTheButtonBack()
        {
            GameSettingsViewModel settings = OpenSettings();
            Assert.False(settings.IsAccountBound.Value);

            settings.HandleConnectButtonPressed();
            Assert.False(settings.SocialLoginButtonEnabledBinding.Value);
            Assert.True(_game.RunUntil(() => settings.SocialLoginButtonEnabledBinding.Value, 15), "the connect button stays disabled");
            Assert.False(settings.IsAccountBound.Value);
            Assert.Null(_game.Player.SocialId);
            settings.OnCloseButtonPressed();
        }

        [Fact]
        public void AStoreLinkAtHomeOpensTheStore()
        {
            DeepLinkManager.Instance.OpenInternalLink(DeepLinkConstants.BaseAppUri + "store/gems");
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("SHOP_GENERIC"), 5), string.Join(",", UIManager.Instance.CurrentStates));
            // The store's close leads home.
            UIManager.Instance.GetComponentInChildren<ButtonBackCloseViewModel>().BtnClose();
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);
        }

        [Fact]
        public void TheDataModelUpdateThatAnOutdatedClientAnswerStarts_CallsItsRetryOnlyOnceTheServersNewItemsAreCached()
        {
            // The game item service's update, as the data model's error handler calls it with the retry of the request that
            // the server answered outdated; the server's catalogue holds an item more than at the start.
            var items = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>();
            _game.Server.Content.GameItems.MaterialListResponse.MaterialList.Add(new TMaterial { Id = "material_new", Name = "New" });
            EStatus status = EStatus.Uninitialized;
            GIMaterial added = null;
            items.UpdateDataModel(() => { status = items.Status; added = items.GetGameItemById<GIMaterial>("material_new"); });
            Assert.True(_game.RunUntil(() => status != EStatus.Uninitialized), "the retry was not called");
            Assert.Equal(EStatus.Ready, status);
            Assert.NotNull(added);
        }
    }

    /// <summary>A server answer that the client is obsolete: the force update popup, which stops the game for good (a game of its own).</summary>
    [Collection("Engine")]
    public class ForceUpdateTests : IClassFixture<GameFixture>, IDisposable
    {
        private readonly GameFixture _game;

        public ForceUpdateTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void AServerAnswerOfAnObsoleteClientShowsForceUpdate()
        {
            // The name change's popup, from the own profile of the home screen's header, asks for the name config.
            UIManager.Instance.GetComponentInChildren<UIViewModel>(true).OnPlayerNamePressed();
            var profile = UIManager.Instance.GetComponentInChildren<PlayerProfileViewModel>(true);
            Assert.True(_game.RunUntil(() => profile.CanEditName.Value), "profile not loaded");
            _game.Server.Handle<GameNameConfig>(call => throw new ServiceError(TECustomErrorType.CLIENT_OBSOLETE_VERSION, "update the game"));
            profile.OnChangeNamePressed();
            Assert.Contains("EDIT_PLAYER_NAME", UIManager.Instance.CurrentStates);
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("FORCE_UPDATE"), 5), string.Join(",", UIManager.Instance.CurrentStates));
        }

        /// <summary>The popup stopped the downloads for good: the next game of this process needs them back.</summary>
        public void Dispose()
        {
            AssetBundleManager.Instance.Reset();
            _game.RunUntil(() => AssetBundleManager.Instance.IsInitialized, 5);
        }
    }

    /// <summary>The loading on a device without network: the code's own check holds it at the no internet popup.</summary>
    [Collection("Engine")]
    public class NoInternetTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pepe-offline-" + Guid.NewGuid().ToString("N"));
        private readonly Server _server;

        public NoInternetTests()
        {
            EngineLoop.Reset();
            MessageRouter.Reset();
            EngineLoop.DataFolder = Path.Combine(_folder, "run");
            _server = new Server(GameServer.Program.FindDataFolder(), Path.Combine(_folder, "gameserver.json"), TextWriter.Null);
            _server.Start(0);
            GameStart.UseServer(_server.Endpoint, _server.Certificate);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            MessageRouter.Reset();
            ServiceFactory.Instance.Reset();
            EngineLoop.DataFolder = null;
            _server.Dispose();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheLoadingWithoutNetworkShowsNoInternetAgainAfterEachDismissAndGoesNoFurther()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            GameStart.Launch(false);
            Assert.True(EngineLoop.RunUntil(() => UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("NO_INTERNET_POPUP"), 10));

            UIManager.Instance.GetComponentInChildren<NoInternetPopupViewModel>(true).Confirm();
            Assert.DoesNotContain("NO_INTERNET_POPUP", UIManager.Instance.CurrentStates);
            Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.CurrentStates.Contains("NO_INTERNET_POPUP"), 2));
            Assert.Empty(_server.State.Accounts);
        }
    }
}
