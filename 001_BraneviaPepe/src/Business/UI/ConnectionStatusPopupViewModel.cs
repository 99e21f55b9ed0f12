/*
 * Base for connection popups. It resolves the shared ConnectionStatus in Start for subclasses and
 * closes by disabling PopupLayer, 7 by default.
 */
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI
{
	public class ConnectionStatusPopupViewModel : ViewModel
	{
		protected ConnectionStatus _connectionStatus;
		public int PopupLayer = 7;

		protected virtual void Start()
		{
			_connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();
		}

		public void ClosePopup()
		{
			UIManager.Instance.DisableLayer(PopupLayer);
		}
	}
}
