/*
 * A loading step that starts preloading the scene named scene_ui, then initializes the client
 * services and polls their Initialized flag once per frame. Whenever the ConnectionStatus resolved
 * from the service factory reports no connection, a poll first waits for the no-internet popup
 * routine. Because of this, an offline client keeps cycling through popups until initialization
 * completes.
 */
using System.Collections;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Core.PepePlatform;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
	public class InitializeClientServices : BaseLoadingStep
	{
		private readonly IPepeSceneManager _pepeSceneManager;
		private readonly IClientServices _clientServices;

		public InitializeClientServices(IMessageRouter messageRouter, IPepeSceneManager pepeSceneManager, IClientServices clientServices ) : base(messageRouter)
		{
			_pepeSceneManager = pepeSceneManager;
			_clientServices = clientServices;
		}
		
		protected override IEnumerator StartStep()
		{
			_pepeSceneManager.PreloadScene("scene_ui");
			ConnectionStatus _connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();

			_clientServices.Initialize();
			while(!_clientServices.Initialized)
			{
				if (!_connectionStatus.HasConnection)
				{
					yield return _connectionStatus.ShowNoInternetPopup();
				}
				yield return null;
			}
		}
	}
}
