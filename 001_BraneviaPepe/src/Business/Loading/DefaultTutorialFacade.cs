using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Loading
{
    /// <summary>
    /// Adapter that resolves TutorialFacade from the ServiceFactory on every access, so it always
    /// reaches the currently registered instance. Each call throws or fails if the service is not
    /// registered.
    /// </summary>
    public class DefaultTutorialFacade : ITutorialFacade
    {
        #region Public methods

        /// <summary>
        /// Gets the activation configurations.
        /// </summary>
        /// <value>The activation configs.</value>
        public List<MarkerConfig> ActivationConfigs
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().ActivationConfigs;
            }
        }

        /// <summary>
        /// Gets the available steps.
        /// </summary>
        public List<GITutorialStep> AvailableSteps
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().AvailableSteps;
            }
        }

        /// <summary>
        /// Gets the current step.
        /// </summary>
        /// <value>The current step.</value>
        public GITutorialStep CurrentStep
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().CurrentStep;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="TutorialFacade"/> has active step.
        /// </summary>
        /// <value><c>true</c> if has active step; otherwise, <c>false</c>.</value>
        public bool HasActiveStep
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().HasActiveStep;
            }
        }

        /// <summary>
        /// Gets the initial configuration for the tutorial.
        /// </summary>
        public int InitialConfig
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().InitialConfig;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the intro is playing.
        /// </summary>
        public bool IsPlayingIntro
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().IsPlayingIntro;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Branevia.Pepe.Business.Loading.DefaultTutorialFacade"/> is rails tutorial completed.
        /// </summary>
        /// <value><c>true</c> if rails tutorial completed; otherwise, <c>false</c>.</value>
        public bool OnRailsTutorialCompleted
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().OnRailsTutorialCompleted;
            }
        }

        /// <summary>
        /// Does nothing here. The configs passed in are ignored.
        /// </summary>
        public void OverrideStepConfig(string id, List<TutorialStepConfig> configs)
        {
        }

        /// <summary>
        /// Gets the valid activation configurations.
        /// </summary>
        /// <value>The list of valid activation configs.</value>
        public List<MarkerConfig> ValidActivationConfigs
        {
            get
            {
                return ServiceFactory.Instance.Resolve<TutorialFacade>().ValidActivationConfigs;
            }
        }

        /// <summary>
        /// Advance the current step to the next.
        /// </summary>
        /// <param name="substep">Substep to advance to. If it is out of bounds, starts a new step.</param>
        public void AdvanceTutorial(int substep)
        {
            ServiceFactory.Instance.Resolve<TutorialFacade>().AdvanceTutorial(substep);
        }

        /// <summary>
        /// Disposes of this service.
        /// </summary>
        public void Dispose()
        {
            ServiceFactory.Instance.Resolve<TutorialFacade>().Dispose();
        }

        /// <summary>
        /// Initializes this service.
        /// </summary>
        public void Initialize()
        {
            ServiceFactory.Instance.Resolve<TutorialFacade>().Initialize();
        }

        /// <summary>
        /// Is contextual tutorial active or not
        /// </summary>
        /// <returns>the return value</returns>
        public bool IsContextualActive()
        {
            return ServiceFactory.Instance.Resolve<TutorialFacade>().IsContextualActive();
        }

        /// <summary>
        /// Checks if the tutorial has been completed.
        /// </summary>
        public bool IsTutorialCompleted()
        {
            return ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted();
        }

        /// <summary>
        /// Starts a new contextual tutorial step
        /// </summary>
        /// <param name="contextualTutorialStep">steps to be started</param>
        public void StartContextualTutorialStep(PlayerItemTutorialStep contextualTutorialStep)
        {
            ServiceFactory.Instance.Resolve<TutorialFacade>().StartContextualTutorialStep(contextualTutorialStep);
        }

        /// <summary>
        /// Starts a new step.
        /// </summary>
        /// <param name="stepItemId">Step item to start configuration from. If the provided item id is not valid, it starts the first available.</param>
        /// <returns>True if a new tutorial step can be played, otherwise false.</returns>
        public bool StartStep(string stepItemId)
        {
            return ServiceFactory.Instance.Resolve<TutorialFacade>().StartStep(stepItemId);
        }

        /// <summary>
        /// Gets a value indicating whether the tutorial is disabled.
        /// </summary>
        public bool DisableTutorial
        {
            // DisableTutorial and HasIntroStepsAvailable are static on TutorialFacade, so they
            // work even before the service is resolved.
            get
            {
                return TutorialFacade.DisableTutorial;
            }
            set
            {
                TutorialFacade.DisableTutorial = value;
            }
        }

        /// <summary>
        /// Checks if there's tutorial steps available.
        /// </summary>
        public bool HasIntroStepsAvailable()
        {
            return TutorialFacade.HasIntroStepsAvailable();
        }
        #endregion
    }
}
