/*
 * Switches between the home screen and the city builder by reacting to layer-0 view state changes
 * after they happen. Entering HOME_CITY_TRANSITION disables input and starts the animated path
 * from CITY_BUILDER or HOME. A direct change to any other state goes through CheckHardTransitions,
 * which snaps straight to the final setup. The Finished methods restore stored transforms, toggle
 * which camera renders and set the input system. While this object is enabled, the object ambience
 * volume is faded down; it is restored when disabled.
 */
using System.Collections;
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Common.Events;
using Branevia.Pepe.Core.Audio;
using Branevia.UI.Base;
using Branevia.Util;
using Branevia.Messaging;
using Branevia.Pepe.Common.Util.UI;

using UnityEngine;
using Branevia.Pepe.Business.Management;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Transition
{
    [RequireComponent(typeof(Animator))]
    public class HomeScreenTransitionController : MonoBehaviour
    {
        #region Private members

        /// <summary>
        /// Delay before DisableHomeScreen hides the home camera after leaving to a state other than
        /// HOME, CITY_BUILDER or CRATES_POPUP.
        /// </summary>
        private const float _secondsBeforeDisable = 0.5f;
        private const string _gotoHomeTrigger = "GoToHome";
        private const string _gotoCityTrigger = "GoToCity";

        /// <summary>
        /// Invoked with true when the home screen is activated and with false once the delayed
        /// disable completes.
        /// </summary>
        [SerializeField] private UnityEventBool _onHomeVisible;
        [SerializeField] private Camera _homeScreenCityCamera;
        [SerializeField] private Transform _homeScreenCameraPosition;
        private Animator _homeScreenAnimator;
        /// <summary>
        /// Poses and active flags applied when arriving at home and at the city respectively.
        /// </summary>
        [SerializeField] private List<StoredTransform> _homeTransforms;
        [SerializeField] private List<StoredTransform> _cityTransforms;

        /// <summary>
        /// Handle of the pending delayed disable, kept so that ActivateHomeScreen can cancel it.
        /// </summary>
        private Coroutine _disableCoroutine;
        /// <summary>
        /// A single WaitForSeconds is built once and reused by every DisableHomeScreen run.
        /// </summary>
        private readonly YieldInstruction _waitTransition = new WaitForSeconds(_secondsBeforeDisable);

        #endregion

        #region Unity Callbacks

        private void Start()
        {
            _homeScreenAnimator = GetComponent<Animator>();
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
            MessageRouter.AddListener<SceneContextChangingMessage>(OnSceneContextChanged);
            // If the UI is already at HOME when this starts, no state change will arrive, so the
            // home setup is applied directly.
            if (UIManagerUtils.IsAtUIState("HOME"))
            {
                CheckHardTransitions("HOME");
            }
        }

        private void OnDestroy()
        {
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
            MessageRouter.RemoveListener<SceneContextChangingMessage>(OnSceneContextChanged);
        }

        private void OnSceneContextChanged(SceneContextChangingMessage obj)
        {
            // Switching the scene context to the city builder game state snaps to the home setup.
            if (obj.ToState == GameState.CityBuilder)
            {
                CheckHardTransitions("HOME");
            }
        }

        private void OnEnable()
        {
            AudioMixerController.Instance.FadeParameterToValue(EAudioMixerParameter.ObjectsAmbiencesVolume, -80f, 1f);
        }

        private void OnDisable()
        {
            // Skipped when the mixer controller instance is null or EventProxy has no instance.
            if (AudioMixerController.Instance != null && EventProxy.InstanceExists)
            {
                AudioMixerController.Instance.FadeParameterToValue(EAudioMixerParameter.ObjectsAmbiencesVolume, 0f, 1f);
            }
        }

        #endregion

        #region Private methods

        private void CheckHardTransitions(string state)
        {
            switch (state)
            {
                // Each case sets up the target state at once, without animation.
                case "CITY_BUILDER":
                    {
                        HomeToCityFinished();
                        break;
                    }
                case "HOME":
                    {
                        CityToHomeFinished();
                        break;
                    }
                case "CRATES_POPUP":
                    {
                        // The crates popup keeps the home camera rendering but hands input to the
                        // city.
                        if (HomeScreenCamera.Instance != null)
                        {
                            HomeScreenCamera.Instance.TargetCamera.enabled = true;
                        }
                        MessageRouter.RaiseMessage(new SetInputMessage{ Input = InputSystem.CityInput });
                        break;
                    }
                default:
                    {
                        // Unity cannot start a coroutine on an inactive object, so when this
                        // object is already hidden only the input is switched.
                        if (gameObject.activeInHierarchy)
                        {
                            _disableCoroutine = StartCoroutine(DisableHomeScreen());
                        }
                        MessageRouter.RaiseMessage(new SetInputMessage{ Input = InputSystem.CityInput });
                        break;
                    }
            }
        }

        private void OnAfterViewStateChange(string previous, string current, int layer, object context)
        {
            if (layer != 0)
            {
                return;
            }
            // Changes coming out of the transition state are not snapped, so the animated path is
            // not overridden when the transition ends.
            if (current != "HOME_CITY_TRANSITION")
            {
                if (previous != "HOME_CITY_TRANSITION")
                {
                    CheckHardTransitions(current);
                }
                return;
            }
            
            // Input is off for the whole animation; the Finished methods set it again.
            MessageRouter.RaiseMessage(new SetInputMessage { Input = InputSystem.None });
                
            if (previous == "CITY_BUILDER")
            {
                GoToHomeScreen();
            }
            else if (previous == "HOME")
            {
                GoToCityBuilder();
            }
        }

        public void GoToHomeScreen()
        {
            _homeScreenCityCamera.gameObject.SetActive(true);
            // The home city camera starts from the touch camera's current rotation, position and
            // field of view, so the animation begins from the view the player had.
            _homeScreenCityCamera.transform.rotation = TouchCamera.TouchCameraInst.TargetCamera.transform.rotation;
            _homeScreenCityCamera.transform.position = TouchCamera.TouchCameraInst.TargetCamera.transform.position;
            _homeScreenCityCamera.fieldOfView = TouchCamera.TouchCameraInst.TargetCamera.fieldOfView;
         
            ActivateHomeScreen();
            _homeScreenAnimator.enabled = true;
            _homeScreenAnimator.SetTrigger(_gotoHomeTrigger);
            // The touch camera is switched off one frame later, after the home city camera has
            // been active for a frame.
            StartCoroutine(DisableCityBuilder());
        }

        private void ActivateHomeScreen()
        {
            // Cancels a pending delayed disable, so returning within half a second does not hide
            // the home screen after it reappears.
            if (_disableCoroutine != null)
            {
                StopCoroutine(_disableCoroutine);
                _disableCoroutine = null;
            }
            if (HomeScreenCamera.Instance != null)
            {
                HomeScreenCamera.Instance.TargetCamera.enabled = true;
            }
            gameObject.SetActive(true);
            _onHomeVisible.Invoke(true);
        }

        private IEnumerator DisableCityBuilder()
        {
            yield return null;
            TouchCamera.TouchCameraInst.TargetCamera.enabled = false;
        }

        public void GoToCityBuilder()
        {
            // Unlike GoToHomeScreen, no pose is copied here; the touch camera is reset to its
            // default view instead.
            TouchCamera.TouchCameraInst.ResetToDefault();
            _homeScreenCityCamera.gameObject.SetActive(true);
            ActivateHomeScreen();
            _homeScreenAnimator.enabled = true;
            _homeScreenAnimator.SetTrigger(_gotoCityTrigger);
        }

        public void EnableHomeUI()
        {
            UIManager.Instance.ChangeState("HOME");
        }

        public void EnableCityUI()
        {
            UIManager.Instance.ChangeState("CITY_BUILDER");
        }

        public void CityToHomeFinished()
        {
            RestoreDefaults(_homeTransforms);
            ActivateHomeScreen();
            if (TouchCamera.TouchCameraInst != null)
            {
                TouchCamera.TouchCameraInst.TargetCamera.enabled = false;
            }
            MessageRouter.RaiseMessage(new SetInputMessage { Input = InputSystem.HomeInput });
        }

        public void HomeToCityFinished()
        {
            MessageRouter.RaiseMessage(new SetInputMessage{ Input = InputSystem.CityInput });
            // Run on EventProxy rather than this component because this object may be inactive
            // when a hard transition calls this, and the coroutine itself deactivates it.
            EventProxy.StartCoroutine(SwitchToCityCamera());
        }

        public IEnumerator DisableHomeScreen()
        {
            yield return _waitTransition;
            if (HomeScreenCamera.Instance != null)
            {
                HomeScreenCamera.Instance.TargetCamera.enabled = false;
            }

            _onHomeVisible.Invoke(false);
            // Clearing the handle tells ActivateHomeScreen there is nothing left to stop.
            _disableCoroutine = null;
        }

        private IEnumerator SwitchToCityCamera()
        {
            TouchCamera.TouchCameraInst.TargetCamera.enabled = true;
            // The city touch camera is enabled a frame before the home objects are reset and this
            // object is deactivated.
            yield return null;
            RestoreDefaults(_cityTransforms);
            _homeScreenAnimator.enabled = false;
            gameObject.SetActive(false);
            // The camera holder's local offset is zeroed after the home objects are hidden.
            _homeScreenCameraPosition.localPosition = Vector3.zero;
        }

        private void RestoreDefaults(List<StoredTransform> transforms)
        {
            for (int i = 0; i < transforms.Count; ++i)
            {
                // Copying the struct is enough, because ResetValues only writes through its
                // Transform reference.
                StoredTransform storedTransform = transforms[i];
                storedTransform.ResetValues();
            }
        }

        #endregion
    }

    /// <summary>
    /// Captured local pose and active flag of one transform, reapplied by ResetValues.
    /// LocalRotation holds Euler angles in degrees that Quaternion.Euler converts.
    /// </summary>
    [System.Serializable]
    public struct StoredTransform
    {
        public Transform Transform;
        public bool Active;
        public Vector3 LocalPosition;
        public Vector3 LocalRotation;

        public void ResetValues()
        {
            Transform.localPosition = LocalPosition;
            Transform.localRotation = Quaternion.Euler(LocalRotation);
            Transform.gameObject.SetActive(Active);
        }
    }
}
