/*
 * Message payload holding one integer, TimeToReconnect, for reconnect notices.
 */
namespace Branevia.Pepe.Business.Loading
{
	internal class TryingToReconnectMessage
	{
		public int TimeToReconnect;
	}
}
