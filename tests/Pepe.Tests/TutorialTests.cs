using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The game of a new player whose welcome step is not done.</summary>
    public class WelcomeNotDoneFixture : GameFixture
    {
        public WelcomeNotDoneFixture() : base(player =>
        {
            TPlayerTutorialStep step = Step(player, "tutorial_welcome");
            step.Started = step.Completed = false;
        })
        {
        }

        /// <summary>The player's tutorial step of the game item.</summary>
        public static TPlayerTutorialStep Step(Account player, string itemId)
        {
            return player.Models.PlayerTutorialStepListResponse.PlayerTutorialStepList.Single(s => s.ItemId == itemId);
        }
    }

    /// <summary>The game of a new player whose intro step is not done, with the game states it loaded and the UI states it showed from the intro on.</summary>
    public class IntroNotDoneFixture : GameFixture
    {
        public IntroNotDoneFixture() : base(player =>
        {
            TPlayerTutorialStep step = WelcomeNotDoneFixture.Step(player, "tutorial_intro");
            step.Started = step.Completed = false;
            MessageRouter.AddListener<SceneFinishedLoadMessage>(loaded =>
            {
                Shown.Add(loaded.NewState.ToString());
                if (loaded.NewState == GameState.Intro) UIManager.Instance.OnAfterViewStateChange += (previous, current, layer, context) => Shown.Add(current);
            });
        })
        {
        }

        public static List<string> Shown { get; } = new List<string>();
    }

    /// <summary>The tutorial's steps (TutorialManagerV2, TutorialFacade, TutorialServiceOnline).</summary>
    [Collection("Engine")]
    public class TutorialTests : IClassFixture<WelcomeNotDoneFixture>
    {
        private readonly WelcomeNotDoneFixture _game;

        public TutorialTests(WelcomeNotDoneFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ANewPlayerWithTheWelcomeStepNotDoneReachesHomeWhereTheStepStartsAndATapOnTheOverlayCompletesItWithItsReward()
        {
            var tutorial = ServiceFactory.Instance.Resolve<TutorialFacade>();
            var inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            TPlayerTutorialStep step = WelcomeNotDoneFixture.Step(_game.Player, "tutorial_welcome");
            Assert.True(_game.RunUntil(() => tutorial.HasActiveStep && tutorial.CurrentStep.Id == "tutorial_welcome" && step.Started), "the welcome step has not started");

            TutorialManagerV2.Instance.OverlayRequestAdvance();
            Assert.True(_game.RunUntil(() => step.Completed && inventory.GetItemByItemId("hero_guard") != null), "the step is not completed with its reward");
            RewardDropMessage reward = _game.Messages.OfType<RewardDropMessage>().Single(m => m.RewardId == step.Id);
            Assert.Equal("hero_guard", reward.Drops.Single().ItemId);
            Assert.Contains(_game.Player.Models.PlayerCharacterListResponse.PlayerCharacterList, c => c.ItemId == "hero_guard" && c.Level == 1);
            Assert.False(tutorial.HasActiveStep);
            Assert.DoesNotContain(tutorial.AvailableSteps, s => s.Id == "tutorial_welcome");
            Assert.False(tutorial.StartStep("tutorial_welcome"));
            Assert.False(tutorial.StartStep("tutorial_none"));
        }
    }

    /// <summary>The intro (scene_intro, IntroTutorialActions): its act's clip events advance its step and end it.</summary>
    [Collection("Engine")]
    public class IntroTests : IClassFixture<IntroNotDoneFixture>
    {
        private readonly IntroNotDoneFixture _game;

        public IntroTests(IntroNotDoneFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ANewPlayerWithTheIntroStepNotDoneGoesThroughTheIntroToHomeAndTheServerHoldsTheStepCompleted()
        {
            var intro = new[] { "Intro", "INTRO", "HOME", "CityBuilder" };
            Assert.Equal(intro, IntroNotDoneFixture.Shown.Where(intro.Contains));
            Assert.True(WelcomeNotDoneFixture.Step(_game.Player, "tutorial_intro").Completed);
        }
    }
}
