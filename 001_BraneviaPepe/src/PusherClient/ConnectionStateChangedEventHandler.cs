/*
 * Callback for connection state changes, receiving the sender and a ConnectionState.
 */
namespace PusherClient
{
    public delegate void ConnectionStateChangedEventHandler(object sender, ConnectionState state);
}
