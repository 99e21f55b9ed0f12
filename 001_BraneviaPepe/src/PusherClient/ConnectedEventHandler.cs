/*
 * Callback signature for a connection event, given only the sender.
 */
namespace PusherClient
{
    public delegate void ConnectedEventHandler(object sender);
}
