/*
 * Abstracts async socket operation state: a user token, a success check, the accepted socket and a
 * completion event.
 */
using System;

namespace LeanplumSDK
{
    public interface ISocketAsyncEventArgs
    {
        object UserToken { get; set; }
        bool IsSuccess();

        ISocket AcceptSocket { get; set; }
        event EventHandler<EventArgs> Completed;
    }
}
