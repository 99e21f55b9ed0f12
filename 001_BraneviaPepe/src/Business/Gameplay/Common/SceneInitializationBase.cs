/*
 * Base for a scene's startup component. On Awake it resolves the scene and state managers from the
 * service factory, then passes a completion callback to the subclass's Initialize. When the
 * subclass invokes that callback, the message built by CreateMessageFinishMessage is raised
 * through the message router.
 */
using System;
using Branevia.Messaging;
using Branevia.Pepe.Business.Management;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Common
{
    public abstract class SceneInitializationBase<TInitializationFinishedMessageType> : MonoBehaviour
    {
        private void Awake()
        {
            ServiceFactory.Instance.Resolve<PepeSceneManager>();
            ServiceFactory.Instance.Resolve<PepeStateManager>();

            Initialization();
        }

        private void Initialization()
        {
            Initialize(DispatchInitFinishedMessage);
        }

        protected abstract void Initialize(Action onInitCompleted);

        private void DispatchInitFinishedMessage()
        {
            MessageRouter.RaiseMessage(CreateMessageFinishMessage());
        }

        protected abstract TInitializationFinishedMessageType CreateMessageFinishMessage();
    }
}
