/*
 * Passes unless the on-rails tutorial is finished and a tutorial step is active.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints
{
    public class NotInContextualTutorialConstraint : IExecutionConstraint
    {
        public bool Check()
        {
            TutorialFacade facade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            // Before on-rails completion this always passes; after it, an active step in either
            // the manager or the facade fails it.
            return !facade.OnRailsTutorialCompleted ||
                !(TutorialManagerV2.Instance.StepActive || facade.HasActiveStep);
        }
    }
}
