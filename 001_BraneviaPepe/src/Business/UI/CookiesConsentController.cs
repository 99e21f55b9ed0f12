/*
 * Button handler that resolves HelpFacade on each press and asks it to show the terms and privacy.
 */
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
	public class CookiesConsentController : MonoBehaviour
	{
		public void OnTermsAndPrivacyButtonPressed()
		{
			ServiceFactory.Instance.Resolve<HelpFacade>().ShowTermsAndPrivacy();
		}
	}
}
