/*
 * Callback signature for member events, carrying only the sender object.
 */
namespace PusherClient
{
    public delegate void MemberEventHandler(object sender);
}
