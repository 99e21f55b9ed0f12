using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
    /// <summary>
    /// Receives the animation events of the animator beside it and hands each event name to the
    /// handlers added, in the order they were added.
    /// </summary>
    public class AnimationEventDispatcher : MonoBehaviour
    {
        private readonly List<Action<string>> _handlers = new List<Action<string>>();

        public void AddHandler(Action<string> handler)
        {
            if (handler != null && !_handlers.Contains(handler))
            {
                _handlers.Add(handler);
            }
        }

        public void RemoveHandler(Action<string> handler)
        {
            _handlers.Remove(handler);
        }

        /// <summary>
        /// Called by the animation's events with the event's name.
        /// </summary>
        public void DispatchEvent(string eventName)
        {
            var handlers = _handlers.ToArray();
            for (var i = 0; i < handlers.Length; i++)
            {
                handlers[i](eventName);
            }
        }
    }
}
