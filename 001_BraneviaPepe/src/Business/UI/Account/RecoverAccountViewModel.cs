/*
 * Fills the recover-account popup from MobileFacade and offers two choices. Recover sets the
 * social-login flag and resets the game; dismiss binds the social profile to the current account.
 */
using Frictionless;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.UI.Account
{
	public class RecoverAccountViewModel : ViewModel
	{
		public PropertyBinding<string> PopupTitle;
		public PropertyBinding<string> PlayerName;
		public PropertyBinding<string> PlayerLevel;

		public override void OnShow()
		{
			base.OnShow ();

			var mobileFacade = ServiceFactory.Instance.Resolve<MobileFacade>();
			// Name and level are filled only when there is an account to recover; the title is set
			// either way.
			if (mobileFacade.PlayerHasAccountToRecover)
			{
				PlayerLevel.Value = mobileFacade.PlayerLevel.ToString();
				PlayerName.Value = mobileFacade.PlayerName;
			}
			PopupTitle.Value = "GOOGLE PLAY";

		}

		public void OnRecoverAccountClick()
		{
			ServiceFactory.Instance.Resolve<MobileFacade>().SocialLogin = true;
			ServiceFactory.Instance.Resolve<PepeSceneManager>().ResetGame();
		}

		public void OnDismissAccountClick()
		{
			ServiceFactory.Instance.Resolve<AccountFacade>().BindPlayerSocialProfile();
		}
	}
}
