/*
 * A loading step that starts the asset loader's initialization and then polls IsInitialized once
 * per frame. On any frame where the ConnectionStatus resolved from the service factory reports no
 * connection, it first waits for the no-internet popup routine.
 */
using System.Collections;
using Branevia.Pepe.Common.AssetFileSystem;
using Frictionless;

namespace Branevia.Pepe.Business.Loading
{
	public class InitializeAssetBundleLoader : BaseLoadingStep
	{
		private readonly IAssetBundleLoadFacade _assetLoadFacade;

		public InitializeAssetBundleLoader(IMessageRouter messageRouter, IAssetBundleLoadFacade assetLoadFacade) : base(messageRouter)
		{
			_assetLoadFacade = assetLoadFacade;
		}
		
		protected override IEnumerator StartStep()
		{
			_assetLoadFacade.AssetLoader.Initialize();

			ConnectionStatus connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();
			while (!_assetLoadFacade.AssetLoader.IsInitialized)
			{
				if (!connectionStatus.HasConnection)
				{
					yield return connectionStatus.ShowNoInternetPopup();
				}
				yield return null;
			}
		}
	}
}
