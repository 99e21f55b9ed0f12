using System;
using LeanplumSDK.SocketIOClient.Messages;

namespace LeanplumSDK.SocketIOClient
{
    /// <summary>
    /// Contract for a client scoped to one socket.io endpoint: subscribe to named events with On,
    /// and send with Emit or Send.
    /// </summary>
    internal interface IEndPointClient
    {
        /// <summary>
        /// Invokes an action passing in the socket.io message when a particular event is received.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="action"></param>
        void On(string eventName, Action<IMessage> action);

        /// <summary>
        /// Sends any event to the server.
        /// </summary>
        /// <param name="eventName">The event name.</param>
        /// <param name="payload">Any object (e.g. int, string, object, array, ...)</param>
        /// <param name="callBack"></param>
        void Emit(string eventName, object payload, Action<object> callBack);

        /// <summary>
        /// Sends a socket.io message to the server.
        /// </summary>
        /// <param name="msg">The socket io message.</param>
        void Send(IMessage msg);
    }
}
