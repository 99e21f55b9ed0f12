/*
 * Starts and stops coroutines through the shared EventProxy behind the IEventProxy interface.
 */
using System.Collections;
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultEventProxy : IEventProxy
    {
        public Coroutine StartCoroutine(IEnumerator coroutine)
        {
            return EventProxy.StartCoroutine(coroutine);
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            // Stopping does nothing when no EventProxy instance exists.
            if (EventProxy.InstanceExists)
            {
                EventProxy.StopCoroutine(coroutine);
            }
        }
    }
}
