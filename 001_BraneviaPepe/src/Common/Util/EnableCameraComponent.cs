/*
 * Turns the Camera on the same GameObject on or off in response to MessageRouter messages. Two
 * inspector flags, read in Start, pick what to listen to: scene context changes toward a chosen
 * GameState, and tutorial step messages naming a chosen marker behaviour. An optional UI state
 * check can stop the camera from being enabled in either case. Every handled message ends with the
 * camera on or off; a message that doesn't match turns it off.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.Util.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.Util
{
    public class EnableCameraComponent : MonoBehaviour
    {
        [Header("UI State")]
        [SerializeField]
        private bool _checkUiState;

        [SerializeField]
        private string _uiState = null;

        [Header("Game State")]
        [SerializeField]
        private bool _enableOnGameState;

        [SerializeField]
        private GameState _gameState;

        [Header("Tutorial")]
        [SerializeField]
        private bool _enableOnBehavior;

        [SerializeField]
        private ETutorialMarkerBehaviour _tutorialMarkerBehaviour;

        #region Lifecycle region

        private void Start()
        {
            // The Camera property below repeats this lookup when the reference is still empty or
            // the component has been destroyed.
            _camera = GetComponent<Camera>();

            if (_enableOnGameState)
            {
                MessageRouter.AddListener<SceneContextChangingMessage>(OnSceneContextChange);
            }

            if (_enableOnBehavior)
            {
                MessageRouter.AddListener<TutorialStepActivatedMessage>(OnTutorialStepActivated);
                MessageRouter.AddListener<AdvanceTutorialOrStepConfigMessage>(OnAdvanceTutorialOrStepConfig);
            }
        }

        private void OnDestroy()
        {
            // Removal tests the same flags as Start, so the listeners added there are removed only
            // if the flags still hold the values they had then.
            if (_enableOnGameState)
            {
                MessageRouter.RemoveListener<SceneContextChangingMessage>(OnSceneContextChange);
            }

            if (_enableOnBehavior)
            {
                MessageRouter.RemoveListener<TutorialStepActivatedMessage>(OnTutorialStepActivated);
                MessageRouter.RemoveListener<AdvanceTutorialOrStepConfigMessage>(OnAdvanceTutorialOrStepConfig);
            }
        }

        #endregion

        #region Callbacks region

        private bool IsUiStateValid()
        {
            // With the check off this always passes; otherwise the result depends on
            // UIManagerUtils.IsAtUIState for _uiState.
            return !_checkUiState || UIManagerUtils.IsAtUIState(_uiState);
        }

        /// <summary>
        /// A transition to any other state, or any transition while the UI check fails, disables
        /// the camera.
        /// </summary>
        private void OnSceneContextChange(SceneContextChangingMessage obj)
        {
            if (IsUiStateValid() && obj.ToState == _gameState)
            {
                EnableCamera();
                return;
            }

            DisableCamera();
        }

        private void OnTutorialStepActivated(TutorialStepActivatedMessage obj)
        {
            if (IsUiStateValid())
            {
                // The camera is enabled as soon as one marker of the step lists
                // _tutorialMarkerBehaviour; a step with no such marker falls through to
                // DisableCamera.
                for (int i = 0; i < obj.TutorialStepConfig.Markers.Count; i++)
                {
                    if (!obj.TutorialStepConfig.Markers[i].Behaviours.Contains(_tutorialMarkerBehaviour))
                    {
                        continue;
                    }

                    EnableCamera();
                    return;
                }
            }

            DisableCamera();
        }

        /// <summary>
        /// Advancing always turns the camera off, whatever the step contained.
        /// </summary>
        private void OnAdvanceTutorialOrStepConfig(AdvanceTutorialOrStepConfigMessage obj)
        {
            DisableCamera();
        }

        #endregion

        #region Helper methods region

        private void EnableCamera()
        {
            // Unity's overloaded bool treats a missing or destroyed camera as false, so these
            // helpers do nothing without a Camera component.
            if (Camera && !Camera.enabled)
            {
                Camera.enabled = true;
            }
        }

        private void DisableCamera()
        {
            if (Camera && Camera.enabled)
            {
                Camera.enabled = false;
            }
        }

        #endregion

        #region Properties region

        private Camera _camera;

        private Camera Camera
        {
            get { return _camera ? _camera : (_camera = GetComponent<Camera>()); }
        }

        #endregion
    }

    #region Messages

    public class TutorialStepActivatedMessage
    {
        #region Properties

        public Business.Gameplay.TutorialV2.TutorialStepConfig TutorialStepConfig { get; set; }

        #endregion
    }

    public class AdvanceTutorialOrStepConfigMessage
    {
    }

    #endregion
}
