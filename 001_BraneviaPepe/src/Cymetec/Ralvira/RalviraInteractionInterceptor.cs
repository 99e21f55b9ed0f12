/*
 * Static registry of callbacks to run on a GameObject before an interaction with it;
 * RaiseInterceptBeforeInteraction calls each registered callback in turn with that object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec.Ralvira
{
    /// <summary>
    /// Holds callbacks that run just before Ralvira acts on a GameObject.
    /// </summary>
    public static class RalviraInteractionInterceptor
    {
        /// <summary>
        /// A HashSet, so registering the same delegate twice keeps one copy, and call order is not
        /// defined.
        /// </summary>
        private static readonly HashSet<System.Action<GameObject>> InteractionBeforeInterceptors = new HashSet<System.Action<GameObject>>();

        public static void RegisterInteractionBeforeInterceptor(Action<GameObject> interceptor)
        {
            InteractionBeforeInterceptors.Add(interceptor);
        }

        public static void RaiseInterceptBeforeInteraction(GameObject go)
        {
            foreach (Action<GameObject> interceptor in InteractionBeforeInterceptors)
            {
                interceptor(go);
            }
        }
    }
}
