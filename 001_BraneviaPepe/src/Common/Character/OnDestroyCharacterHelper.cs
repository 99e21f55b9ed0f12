/*
 * When its GameObject is destroyed, calls OnBeingDestroyed once with that GameObject and then
 * clears the callback, releasing the subscribers.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Common.Character
{
    public class OnDestroyCharacterHelper : MonoBehaviour
    {
        public Action<GameObject> OnBeingDestroyed;

        public void OnDestroy()
        {
            if (OnBeingDestroyed != null)
            {
                OnBeingDestroyed(gameObject);
                OnBeingDestroyed = null;
            }
        }
    }
}
