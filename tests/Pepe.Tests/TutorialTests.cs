using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The game of a new player whose welcome step is not done.</summary>
    public class WelcomeNotDoneFixture : GameFixture
    {
        public WelcomeNotDoneFixture() : base(player =>
        {
            TPlayerTutorialStep step = player.Models.PlayerTutorialStepListResponse.PlayerTutorialStepList.Single();
            step.Started = step.Completed = false;
        })
        {
        }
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
            TPlayerTutorialStep step = _game.Player.Models.PlayerTutorialStepListResponse.PlayerTutorialStepList.Single();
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
}
