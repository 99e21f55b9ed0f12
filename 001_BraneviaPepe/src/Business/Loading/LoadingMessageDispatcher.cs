/*
 * Raises the loading-screen fade-out message when OnLoadingAnimationEnded is called and destroys
 * nothing.
 */
using UnityEngine;
using Branevia.Messaging;

namespace Branevia.Pepe.Business.Loading
{
    public class LoadingMessageDispatcher : MonoBehaviour
    {
        public void OnLoadingAnimationEnded ()
        {
            MessageRouter.RaiseMessage (new LoadingScreenFadeOutMessage ());
        }
    }
}
