using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The game of a new player as the start makes it, its tutorial not done (its intro and welcome steps), with the game
    /// states it loaded and the UI states it showed from the intro on.
    /// </summary>
    public class TutorialNotDoneFixture : GameFixture
    {
        public TutorialNotDoneFixture() : base(player => MessageRouter.AddListener<SceneFinishedLoadMessage>(loaded =>
        {
            Shown.Add(loaded.NewState.ToString());
            if (loaded.NewState == GameState.Intro) UIManager.Instance.OnAfterViewStateChange += (previous, current, layer, context) => Shown.Add(current);
        }), tutorialDone: false)
        {
        }

        public static List<string> Shown { get; } = new List<string>();

        /// <summary>The player's tutorial step of the game item.</summary>
        public static TPlayerTutorialStep Step(Account player, string itemId)
        {
            return player.Models.PlayerTutorialStepListResponse.PlayerTutorialStepList.Single(s => s.ItemId == itemId);
        }
    }

    /// <summary>The tutorial's steps (TutorialManagerV2, TutorialFacade, TutorialServiceOnline) and the intro (scene_intro, IntroTutorialActions).</summary>
    [Collection("Engine")]
    public class TutorialTests : IClassFixture<TutorialNotDoneFixture>
    {
        private readonly TutorialNotDoneFixture _game;

        public TutorialTests(TutorialNotDoneFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ANewPlayerWhoseTutorialIsNotDonePlaysTheIntroToHomeWhereTheWelcomeStartsAndATapOnTheOverlayCompletesItWithItsReward()
        {
            var tutorial = ServiceFactory.Instance.Resolve<TutorialFacade>();
            var inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            var intro = new[] { "Intro", "INTRO", "HOME", "CityBuilder" };
            Assert.Equal(intro, TutorialNotDoneFixture.Shown.Where(intro.Contains));
            // The intro's act advanced its step, started and completed on the server (a skipped step is completed unstarted).
            TPlayerTutorialStep introStep = TutorialNotDoneFixture.Step(_game.Player, "tutorial_intro");
            Assert.True(introStep.Completed && introStep.BeginTime > 0, "the intro step was not played");
            Assert.True(tutorial.OnRailsTutorialCompleted);

            TPlayerTutorialStep step = TutorialNotDoneFixture.Step(_game.Player, "tutorial_welcome");
            Assert.True(_game.RunUntil(() => tutorial.HasActiveStep && tutorial.CurrentStep.Id == "tutorial_welcome" && step.Started), "the welcome step has not started");
            Assert.Equal(new[] { "HOME" }, UIManager.Instance.CurrentStates);

            // The player taps the overlay that the step shows over home; it hides as the step completes.
            TutorialManagerV2.Instance.GetComponentInChildren<TutorialOverlayView>().OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.True(_game.RunUntil(() => step.Completed && inventory.GetItemByItemId("hero_guard") != null), "the step is not completed with its reward");
            Assert.Null(TutorialManagerV2.Instance.GetComponentInChildren<TutorialOverlayView>());
            RewardDropMessage reward = _game.Messages.OfType<RewardDropMessage>().Single(m => m.RewardId == step.Id);
            Assert.Equal("hero_guard", reward.Drops.Single().ItemId);
            Assert.Contains(_game.Player.Models.PlayerCharacterListResponse.PlayerCharacterList, c => c.ItemId == "hero_guard" && c.Level == 1);
            Assert.False(tutorial.HasActiveStep);
            Assert.DoesNotContain(tutorial.AvailableSteps, s => s.Id == "tutorial_welcome");
            Assert.False(tutorial.StartStep("tutorial_welcome"));
            Assert.False(tutorial.StartStep("tutorial_none"));
        }

        [Fact]
        public void TheArrowOverACityCharacterIsAnchoredAtItsPointOnTheScreenAndHidesWhenItsTargetIsCleared()
        {
            // The arrow that a step points at a world marker (TutorialManagerV2's arrow setup): a character of the city.
            TutorialArrowView arrow = TutorialManagerV2.Instance.GetComponentInChildren<TutorialArrowView>(true);
            WorldTutorialMarker character = null;
            Assert.True(_game.RunUntil(() => (character = Object.FindObjectOfType<WorldTutorialMarker>()) != null), "no character in the city");
            var rect = arrow.GetComponent<RectTransform>();
            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                arrow.HandleTargetSet(character, ETutorialArrowBehaviour.Top, Vector2.zero);
                _game.RunUntil(() => false, 0.2f);
                Vector2 onScreen = TouchCamera.TouchCameraInst.TargetCamera.WorldToViewportPoint(character.GetPosition());
                Assert.True(arrow.GetComponent<Animator>().GetBool("Show"));
                Assert.Equal((onScreen, onScreen, Vector2.zero), (rect.anchorMin, rect.anchorMax, rect.anchoredPosition));

                // A step with no marker to point at clears the target: the arrow hides, and no frame fails on it.
                arrow.HandleTargetSet(null, ETutorialArrowBehaviour.Top, Vector2.zero);
                _game.RunUntil(() => false, 0.2f);
                Assert.False(arrow.GetComponent<Animator>().GetBool("Show"));
                Assert.Empty(errors);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
        }
    }
}
