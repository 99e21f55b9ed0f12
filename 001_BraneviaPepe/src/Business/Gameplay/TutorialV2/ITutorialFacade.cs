/*
 * Facade over the tutorial system: Initialize and Dispose bound its life, properties report the
 * current, available and intro steps and whether the tutorial is complete, and calls start a step
 * by item id or a contextual step, advance by substep, and expose marker activation configs.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public interface ITutorialFacade
    {
        List<MarkerConfig> ActivationConfigs { get; }
        void AdvanceTutorial(int substep);

        List<GITutorialStep> AvailableSteps { get; }

        GITutorialStep CurrentStep { get; }

        void Dispose();

        bool HasActiveStep { get; }
        
        int InitialConfig { get; }
        
        void Initialize();

        bool IsContextualActive();

        bool IsPlayingIntro { get; }

        bool IsTutorialCompleted();

        bool OnRailsTutorialCompleted { get; }

        /// <summary>
        /// Supplies a list of TutorialStepConfig entries for the step with the given id.
        /// </summary>
        void OverrideStepConfig(string id, List<TutorialStepConfig> configs);

        void StartContextualTutorialStep(PlayerItemTutorialStep contextualTutorialStep);

        /// <summary>
        /// Takes a step item id and returns a bool as the outcome of the start.
        /// </summary>
        bool StartStep(string stepItemId);

        List<MarkerConfig> ValidActivationConfigs { get; }

        /// <summary>
        /// The only property with a setter, so callers can switch the tutorial off through the
        /// facade.
        /// </summary>
        bool DisableTutorial { get; set; }

        bool HasIntroStepsAvailable();
    }
}
