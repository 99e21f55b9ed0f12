/*
 * A loading step that blocks until a connection exists. While offline it runs the no-internet
 * popup routine and checks again after each one, and if already connected it finishes at once.
 */
using System.Collections;
using Branevia.Pepe.Common.AssetFileSystem;
using Frictionless;

namespace Branevia.Pepe.Business.Loading
{
	public class CheckInternetConnection : BaseLoadingStep
	{
		private readonly IConnectionStatus _connectionStatus;

		public CheckInternetConnection(IMessageRouter messageRouter, IConnectionStatus connectionStatus) : base(messageRouter)
		{
			_connectionStatus = connectionStatus;
		}

		protected override IEnumerator StartStep()
		{
			while (!_connectionStatus.HasConnection)
			{
				yield return _connectionStatus.ShowNoInternetPopup();
			}
		}
	}
}
