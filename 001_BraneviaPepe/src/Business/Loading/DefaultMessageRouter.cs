/*
 * Implements IMessageRouter by forwarding listener registration, removal and message raising to
 * the static MessageRouter, so every instance shares one set of listeners.
 */
using Branevia.Messaging;
using System;

namespace Branevia.Pepe.Business.Loading
{
    public class DefaultMessageRouter : IMessageRouter
    {
        #region Public methods

        public void AddListener<T> (Action<T> listener)
        {
            MessageRouter.AddListener(listener);
        }

        public void RaiseMessage<T>(T message)
        {
            MessageRouter.RaiseMessage(message);
        }

        public void RemoveListener<T> (Action<T> listener)
        {
            MessageRouter.RemoveListener(listener);
        }
        #endregion
    }
}
