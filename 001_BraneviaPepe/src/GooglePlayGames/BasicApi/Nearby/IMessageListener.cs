/*
 * Receives raw bytes from remote endpoints with a reliability flag, plus disconnect notices.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
    public interface IMessageListener
    {
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
