/*
 * Serves as the base for alliance headers: any alliance error notification received while the
 * header is shown becomes the ALLIANCE_ERROR state, and the error types are handed over through
 * the shared AllianceTempInfo.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Alliance
{
	public abstract class AllianceHeaderBaseViewModel : ViewModel
	{
		protected AllianceHeaderBaseViewModel ()
		{
		}

		public override void OnShow ()
		{
			base.OnShow ();
			MessageRouter.AddListener<AllianceErrorNotificationMessage> (OnAllianceError);
		}

		public override void OnHide ()
		{
			base.OnHide ();
			MessageRouter.RemoveListener<AllianceErrorNotificationMessage> (OnAllianceError);
		}

		/// <summary>
		/// Both types are written before ChangeState, so AllianceErrorPopupViewModel finds them in
		/// its OnShow. The method is static because it uses only global services.
		/// </summary>
		private static void OnAllianceError (AllianceErrorNotificationMessage obj)
		{
			var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade> ();
			allianceFacade.AllianceTempInfo.CustomErrorType = obj.TECustomErrorType;
			allianceFacade.AllianceTempInfo.EClientErrorType = obj.EClientErrorType;
			UIManager.Instance.ChangeState ("ALLIANCE_ERROR");
		}
	}
}
