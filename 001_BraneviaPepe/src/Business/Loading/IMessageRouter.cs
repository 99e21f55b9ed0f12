/*
 * Typed publish and subscribe: listeners are added and removed for each message type T, and
 * RaiseMessage takes a value of T.
 */
using System;

namespace Branevia.Pepe.Business.Loading
{
    public interface IMessageRouter
    {
        void AddListener<T>(Action<T> listener);
        void RemoveListener<T>(Action<T> listener);
        void RaiseMessage<T>(T message);
    }
}
