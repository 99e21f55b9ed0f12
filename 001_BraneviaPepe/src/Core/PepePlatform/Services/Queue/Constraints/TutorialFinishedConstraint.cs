/*
 * Passes only once the on-rails tutorial is complete and neither the tutorial facade nor the
 * tutorial manager has an active step.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints
{
    public class TutorialFinishedConstraint : IExecutionConstraint
    {
        private readonly TutorialFacade _tutorialFacade;

        public TutorialFinishedConstraint()
        {
            // The facade is resolved once here, so it must be registered before this constraint is
            // built.
            this._tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
        }

        public bool Check()
       {
       		// A null manager instance counts as no active step.
       		return _tutorialFacade.OnRailsTutorialCompleted && !_tutorialFacade.HasActiveStep && !(TutorialManagerV2.Instance!=null && TutorialManagerV2.Instance.StepActive);
        }
    }
}
