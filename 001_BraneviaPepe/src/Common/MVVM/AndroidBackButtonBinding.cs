/*
 * Turns the back key (Escape) into a press of this binding's command, plus a simulated click on
 * one handler component on the same object. Awake keeps at most one click handler, checking
 * StateFlowComponent, then DisableLayerComponent, then ChangeStateComponent, and warns when it
 * skips a later one. Update ignores the key while other UI states are stacked (unless this is a
 * close button), while a tutorial step is active, or before the on-rails tutorial is completed.
 * Otherwise it starts BackButtonAction.
 */
using UnityEngine;
using System.Collections;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.UI.Base;
using UnityEngine.EventSystems;
using Branevia.UI.Base.Components;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Common.MVVM
{
    public class AndroidBackButtonBinding : CommandBinding
    {
        [SerializeField]
        private bool _isCloseButton;

        private IPointerClickHandler _pointerClickHandler;

        protected override void Awake()
        {
            StateFlowComponent stateFlowComponent = GetComponent<StateFlowComponent>();
            if (stateFlowComponent != null)
            {
                _pointerClickHandler = stateFlowComponent;
            }

            var disableLayerComponent = GetComponent<DisableLayerComponent>();
            if (disableLayerComponent != null)
            {
                if (_pointerClickHandler == null)
                {
                    _pointerClickHandler = disableLayerComponent;
                }
                else
                {
                    DebugLog.Warning("More than one component in this object. Ignoring DisableLayerComponent.");
                }
            }

            ChangeStateComponent changeStateComponent = GetComponent<ChangeStateComponent>();
            if (changeStateComponent != null)
            {
                if (_pointerClickHandler == null)
                {
                    _pointerClickHandler = changeStateComponent;
                }
                else
                {
                    DebugLog.Warning("More than one component in this object. Ignoring ChangeStateComponent.");
                }
            }
        }

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // When more than one UI state is current, only a binding with _isCloseButton set
                // reacts to the key.
                if (UIManager.Instance.CurrentStates.Count > 1 && !_isCloseButton)
                {
                    return;
                }

                var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
                if (TutorialManagerV2.Instance.StepActive || !tutorialFacade.OnRailsTutorialCompleted)
                {
                    return;
                }

                StartCoroutine(BackButtonAction());
            }
        }

        private IEnumerator BackButtonAction()
        {
            // Waits for the end of the frame, then acts only if the shared ButtonSpammingBlocker
            // cooldown has passed. The simulated PointerEventData carries only the current
            // EventSystem.
            yield return new WaitForEndOfFrame();
            if (ButtonSpammingBlocker.CheckSpamming())
            {
                Invoke();
                if (_pointerClickHandler != null)
                {
                    var pointerEventData = new PointerEventData(EventSystem.current);
                    _pointerClickHandler.OnPointerClick(pointerEventData);
                }
            }
        }
    }
}
