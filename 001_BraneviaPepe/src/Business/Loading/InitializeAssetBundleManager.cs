/*
 * A loading step that calls no initialize method itself; it only polls the asset bundle manager's
 * IsInitialized each frame. While the ConnectionStatus resolved from the service factory reports
 * offline, it waits on the no-internet popup routine before the next poll.
 */
using System.Collections;
using Branevia.Pepe.Common.AssetFileSystem;
using Frictionless;

namespace Branevia.Pepe.Business.Loading
{
	public class InitializeAssetBundleManager : BaseLoadingStep
	{
		private readonly IAssetBundleManager _assetBundleManager;

		public InitializeAssetBundleManager(IMessageRouter messageRouter, IAssetBundleManager assetBundleManager) : base(messageRouter)
		{
			_assetBundleManager = assetBundleManager;
		}

		protected override IEnumerator StartStep()
		{
			ConnectionStatus connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();
			
            while (!_assetBundleManager.IsInitialized)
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
