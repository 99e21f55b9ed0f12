/*
 * Switches the attached camera on or off to follow the mirror flag of each stage change message,
 * listening only while this component is enabled.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.Messages;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents
{
    [RequireComponent(typeof(Camera))]
    public class MirrorEffectCameraComponent : MonoBehaviour
    {
        private Camera _camera;

        [UsedImplicitly]
        private void Awake()
        {
            // Awake runs before OnEnable, so the camera is cached before the handler can receive
            // any message.
            _camera = GetComponent<Camera>();
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            MessageRouter.AddListener<StageChangeMessage>(HandleStageChangeMessage);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            // The camera keeps its last enabled state while no messages are received.
            MessageRouter.RemoveListener<StageChangeMessage>(HandleStageChangeMessage);
        }

        private void HandleStageChangeMessage(StageChangeMessage stageChangeMessage)
        {
            _camera.enabled = stageChangeMessage.ShouldMirrorImage;
        }
    }
}
