/*
 * Base class for the profile screens. Each show copies the tutorial facade's HasActiveStep flag
 * into EnableTutorialBehaviour for bound views.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.MVVM.Bindings;
using Frictionless;

namespace Branevia.Pepe.Business.UI.PlayerProfile
{
	public class BaseProfileViewModel : global::Branevia.Pepe.Common.MVVM.ViewModel
	{
		public PropertyBinding<bool> EnableTutorialBehaviour  = new PropertyBinding<bool>(false);
		public override void OnShow()
		{
			base.OnShow();

			EnableTutorialBehaviour.Value = ServiceFactory.Instance.Resolve<TutorialFacade>().HasActiveStep;
		}
	}
}
