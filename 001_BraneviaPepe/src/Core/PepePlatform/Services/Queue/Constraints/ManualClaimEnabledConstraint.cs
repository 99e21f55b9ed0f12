/*
 * Passes when a CollectionFacade is registered and reports manual claiming as enabled.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints
{
    public class ManualClaimEnabledConstraint : IExecutionConstraint
    {
        private readonly TutorialFacade _tutorialFacade;

        public bool Check()
       {
	       // HasInstance is checked first so Resolve runs only for a registered facade; an
	       // unregistered one yields false.
	       return ServiceFactory.Instance.HasInstance<CollectionFacade>() &&
		       ServiceFactory.Instance.Resolve<CollectionFacade>().ManualClaimEnabled;
       }
    }
}
