/*
 * A loading step that shows a reconnect countdown. On each of its first three runs it raises
 * TryingToReconnectMessage with 3, 2 and then 1, one second apart. The attempt counter stays on
 * the instance, so from the fourth run on the step ends at once.
 */
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
	public class ConnectionFailureManager : BaseLoadingStep
	{
		public ConnectionFailureManager(IMessageRouter messageRouter) : base(messageRouter)
		{
			
		}
		
		private const int _tryReconnect = 3;
		private const int _tryReconnectTime = 3;
		
		private int _reconnectAttempt = 0;

		protected override IEnumerator StartStep()
		{
			_reconnectAttempt++;
			if (_reconnectAttempt <= _tryReconnect)
			{
				yield return Reconnect();
			}
		}

		private IEnumerator Reconnect()
		{
			for (int i = _tryReconnect; i > 0; --i)
			{
				_messageRouter.RaiseMessage(new TryingToReconnectMessage { TimeToReconnect = i});
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
