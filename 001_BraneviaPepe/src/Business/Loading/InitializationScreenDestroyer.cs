/*
 * Destroys the object it is attached to when any scene-finished-load message arrives, registering
 * in Start and unregistering in OnDestroy so the handler does not outlive the object.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Management;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class InitializationScreenDestroyer : MonoBehaviour
    {
        private void Start ()
        {
            MessageRouter.AddListener<SceneFinishedLoadMessage> (OnLoadingFinishedLoad);
        }

        private void OnDestroy ()
        {
            MessageRouter.RemoveListener<SceneFinishedLoadMessage> (OnLoadingFinishedLoad);
        }

        private void OnLoadingFinishedLoad (SceneFinishedLoadMessage message)
        {
            Destroy (gameObject);
        }
    }
}
