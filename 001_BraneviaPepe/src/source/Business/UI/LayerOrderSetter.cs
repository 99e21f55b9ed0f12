/*
 * While the UI manager's current states include a configured state, raises the sorting order of
 * every child Canvas by a fixed offset with override sorting on, and can also make child buttons
 * non-interactable and deactivate listed objects. Leaving the state restores all of it. OnEnable
 * and OnDisable check the current states, and the OnAfterViewStateChange handler, subscribed in
 * Start and removed in OnDestroy, reacts to transitions. Each canvas's original order and override
 * flag are recorded the first time it is pushed, and restores use those first values. Pushing and
 * pulling both do nothing unless a TutorialFacade is registered and reports the tutorial complete.
 */
using System.Collections.Generic;
using Branevia.UI.Base;
using UnityEngine;
using UnityEngine.UI;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Frictionless;

namespace Branevia.Pepe.source.Business.UI
{
    [RequireComponent(typeof(Canvas))]
    public class LayerOrderSetter : MonoBehaviour
    {
        [SerializeField, UIState] private string _uiState;
        [SerializeField] private int _layerOrder;
        [SerializeField] private bool _disableInteractivity;
        [SerializeField] private GameObject[] _objectsToDisable;
        
        /// <summary>
        /// Filled on the first push, including inactive children, and never refreshed, so children
        /// added later are not affected.
        /// </summary>
        private Canvas[] _canvasInChildren;
        private Button[] _buttonInChildren;
        /// <summary>
        /// Originals are recorded on first sight only, so repeated pushes add the offset to the
        /// original value instead of stacking.
        /// </summary>
        private Dictionary<Canvas, bool> _defaultOverrideSetting = new Dictionary<Canvas, bool>();
        private Dictionary<Canvas,int> _defaultSortingValue = new Dictionary<Canvas, int>();

        /// <summary>
        /// True between a push and a pull, so a pull with no earlier push restores nothing and
        /// never reads the uncached arrays.
        /// </summary>
        private bool _pushedCanvas;

        #region MonoBehaviour methods

        /// <summary>
        /// Called on initialization
        /// </summary>
        private void Start()
        {
            // OnEnable can run before Start, so these dictionaries are also created where they
            // are declared.
            if(_defaultSortingValue == null)
            {
                _defaultSortingValue = new Dictionary<Canvas, int>();
            }
            
            if (_defaultOverrideSetting == null)
            {
                _defaultOverrideSetting = new Dictionary<Canvas, bool>();
            }

            UIManager.Instance.OnAfterViewStateChange += AfterUiStateChange;
        }

        private void OnEnable()
        {
            if (UIManager.Instance.CurrentStates.Contains(_uiState))
            {
                PushCanvasForward();
            }
        }

        private void OnDisable()
        {
            if (UIManager.Instance.CurrentStates.Contains(_uiState))
            {
                PullCanvasBack();
            }
        }

        /// <summary>
        /// Entering the state pushes and leaving it pulls; when old and current are both the state,
        /// only the push branch runs.
        /// </summary>
        private void AfterUiStateChange(string old, string current, int layer, object context)
        {
            if (current == _uiState)
            {
                PushCanvasForward();
            }
            else if (old == _uiState)
            {
                PullCanvasBack();
            }
        }

        private void PushCanvasForward()
        {
            // Without a registered TutorialFacade, or before the tutorial is completed, the
            // canvases stay as they are.
            if (ServiceFactory.Instance.HasInstance<TutorialFacade>() == false 
                || ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted() == false)
            {
                return;
            }
            
            if (_canvasInChildren == null) {
                _canvasInChildren = GetComponentsInChildren<Canvas>(true);

                if(_disableInteractivity)
                {
                    // Buttons are gathered only when this flag is set, and
                    // ChangeActiveAndInteractableState reads them only under the same flag.
                    _buttonInChildren = GetComponentsInChildren<Button>(true);
                }
            }

            for (int i = 0; i < _canvasInChildren.Length; i++)
            {
                var canvas = _canvasInChildren[i];

                if (_defaultSortingValue.ContainsKey(canvas) == false)
                {
                    _defaultSortingValue.Add(canvas, canvas.sortingOrder);
                }

                if (_defaultOverrideSetting.ContainsKey(canvas) == false)
                {
                    _defaultOverrideSetting.Add(canvas, canvas.overrideSorting);
                }

                canvas.overrideSorting = true;
                // For example, an original order of 5 with _layerOrder 10 gives 15 on every push.
                canvas.sortingOrder = _defaultSortingValue[canvas] + _layerOrder;
            }

            _pushedCanvas = true;
            
            // Pushing disables the buttons and objects; PullCanvasBack passes true to re-enable
            // them.
            ChangeActiveAndInteractableState(false);
        }

        private void PullCanvasBack()
        {
            if (ServiceFactory.Instance.HasInstance<TutorialFacade>() == false ||
                ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted() == false)
            {
                return;
            }

            if (_pushedCanvas == false)
            {
                return;
            }
           
            for (int i = 0; i < _canvasInChildren.Length; i++)
            {
                var canvas = _canvasInChildren[i];
                
                // Restores from the recorded originals, so any sorting changes made while pushed
                // are discarded.
                canvas.sortingOrder = _defaultSortingValue[canvas];
                canvas.overrideSorting = _defaultOverrideSetting[canvas];
            }

            _pushedCanvas = false;
            ChangeActiveAndInteractableState(true);
        }

        private void ChangeActiveAndInteractableState(bool active)
        {
            if (_disableInteractivity)
            {
                for (int i = 0; i < _buttonInChildren.Length; i++)
                {
                    var button = _buttonInChildren[i];
                    button.interactable = active;
                }
            }

            // Listed objects are inactive while pushed and active otherwise, whether or not
            // interactivity is disabled.
            for (int i = 0; i < _objectsToDisable.Length; ++i)
            {
                _objectsToDisable[i].SetActive(active);
            }
        }

        private void OnDestroy()
        {
            // Removes the handler added in Start, so the UI manager stops calling into a destroyed
            // component.
            UIManager.Instance.OnAfterViewStateChange -= AfterUiStateChange;
        }
        #endregion
    }
}
