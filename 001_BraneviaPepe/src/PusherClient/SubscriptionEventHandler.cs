/*
 * Callback signature for subscription events, carrying only the sender object.
 */
namespace PusherClient
{
    public delegate void SubscriptionEventHandler(object sender);
}
