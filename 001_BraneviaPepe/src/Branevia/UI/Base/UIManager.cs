using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base.Config;
using UnityEngine;

namespace Branevia.UI.Base
{
    /// <summary>
    /// The UI state machine. Each layer (0 = screens, higher = popups over them) is in at most one
    /// state at a time; the UIConfiguration components below this object tell which states exist
    /// and on which layer. A view (a ViewConfiguration below this object) is shown while one of the
    /// current states is in its ShowOnStateList: showing activates it and gives its view models
    /// the state's context, where it has one (SetData), then OnShow, hiding calls OnHide and deactivates it, and a view
    /// that stays shown through a change gets OnTransition (and ResetData first when asked).
    /// A layer without a state is in "NONE".
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public const string NoState = "NONE";

        /// <summary>
        /// The last manager awoken. It stays set once that manager is destroyed (a destroyed object still compares
        /// equal to null), as the views and managers of the game unsubscribe from it in their own OnDestroy while the
        /// scenes unload, in whatever order; the next manager's Awake replaces it.
        /// </summary>
        public static UIManager Instance { get; private set; }

        /// <summary>
        /// (previous state, next state, layer, context) before the views change.
        /// </summary>
        public event Action<string, string, int, object> OnBeforeViewStateChange;

        /// <summary>
        /// (previous state, next state, layer, context) once the views have changed.
        /// </summary>
        public event Action<string, string, int, object> OnAfterViewStateChange;

        private readonly Dictionary<string, int> _possibleStateMap = new Dictionary<string, int>(StringComparer.Ordinal);
        private readonly SortedDictionary<int, string> _layerStates = new SortedDictionary<int, string>();
        private readonly Dictionary<int, object> _layerContexts = new Dictionary<int, object>();
        private readonly List<ViewConfiguration> _views = new List<ViewConfiguration>();
        private readonly HashSet<ViewConfiguration> _shownViews = new HashSet<ViewConfiguration>();
        private bool _viewsAwake;

        /// <summary>
        /// Every known state and its layer.
        /// </summary>
        public Dictionary<string, int> PossibleStateMap
        {
            get
            {
                RegisterNewViews();
                return _possibleStateMap;
            }
        }

        /// <summary>
        /// The states of the layers that are in one, from the lowest layer up.
        /// </summary>
        public List<string> CurrentStates
        {
            get { return new List<string>(_layerStates.Values); }
        }

        /// <summary>
        /// Each current state with the context it was entered with, from the lowest layer up.
        /// </summary>
        public Dictionary<string, object> CurrentStateContextMap
        {
            get
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                foreach (KeyValuePair<int, string> layerState in _layerStates)
                {
                    object context;
                    _layerContexts.TryGetValue(layerState.Key, out context);
                    map[layerState.Value] = context;
                }

                return map;
            }
        }

        public void GetCurrentStatesNonAlloc(List<string> states)
        {
            states.Clear();
            states.AddRange(_layerStates.Values);
        }

        protected virtual void Awake()
        {
            // What listens to the UI's state changes (the queue of popups, the services made while the game loads)
            // listens to the manager that holds the UI: it moves on from the manager this one replaces.
            if (Instance != null && Instance != this)
            {
                OnBeforeViewStateChange += Instance.OnBeforeViewStateChange;
                OnAfterViewStateChange += Instance.OnAfterViewStateChange;
                Instance.OnBeforeViewStateChange = null;
                Instance.OnAfterViewStateChange = null;
            }

            Instance = this;
            RegisterNewViews();
        }

        protected virtual void Update()
        {
            // Every object of the scene is awake before any starts, the views too (their view models listen from
            // Awake while hidden), and each starts with the scene: once they have, before the first frame's updates
            // run on, a view that no current state shows is hidden.
            if (_viewsAwake)
            {
                return;
            }

            _viewsAwake = true;
            foreach (ViewConfiguration view in _views)
            {
                if (view != null && !_shownViews.Contains(view))
                {
                    view.gameObject.SetActive(false);
                }
            }

            RegisterNewViews();
        }

        public void ChangeState(string state)
        {
            ChangeState(state, false, null);
        }

        public void ChangeState(string state, object context)
        {
            ChangeState(state, false, context);
        }

        /// <summary>
        /// Puts the state's layer in the state. resetData hands the context to the views that stay
        /// shown too (ResetData), not only to the ones that appear.
        /// </summary>
        public void ChangeState(string state, bool resetData, object context)
        {
            int layer;
            if (state == null || !PossibleStateMap.TryGetValue(state, out layer))
            {
                Debug.LogError("[UIManager] Unknown UI state: " + state, this);
                return;
            }

            SetLayerState(layer, state, resetData, context);
        }

        /// <summary>
        /// Leaves the layer's state, so the layer is in none; a layer in none stays so.
        /// </summary>
        public void DisableLayer(int layer)
        {
            RegisterNewViews();
            if (_layerStates.ContainsKey(layer))
            {
                SetLayerState(layer, null, false, null);
            }
        }

        private void SetLayerState(int layer, string state, bool resetData, object context)
        {
            string previous;
            if (!_layerStates.TryGetValue(layer, out previous))
            {
                previous = NoState;
            }

            string next = state ?? NoState;
            Action<string, string, int, object> before = OnBeforeViewStateChange;
            if (before != null)
            {
                before(previous, next, layer, context);
            }

            if (state == null)
            {
                _layerStates.Remove(layer);
                _layerContexts.Remove(layer);
            }
            else
            {
                _layerStates[layer] = state;
                _layerContexts[layer] = context;
            }

            UpdateViews(state, resetData, context);

            Action<string, string, int, object> after = OnAfterViewStateChange;
            if (after != null)
            {
                after(previous, next, layer, context);
            }
        }

        private void UpdateViews(string enteredState, bool resetData, object context)
        {
            List<ViewConfiguration> toHide = new List<ViewConfiguration>();
            List<ViewConfiguration> toShow = new List<ViewConfiguration>();
            List<ViewConfiguration> staying = new List<ViewConfiguration>();
            for (int i = 0; i < _views.Count; i++)
            {
                ViewConfiguration view = _views[i];
                if (view == null)
                {
                    continue;
                }

                bool shown = _shownViews.Contains(view);
                bool show = IsShownInCurrentStates(view);
                if (shown && !show)
                {
                    toHide.Add(view);
                }
                else if (!shown && show)
                {
                    toShow.Add(view);
                }
                else if (shown && enteredState != null && view.ShowOnStateList.Contains(enteredState))
                {
                    staying.Add(view);
                }
            }

            foreach (ViewConfiguration view in toHide)
            {
                _shownViews.Remove(view);
                foreach (ViewModel viewModel in ViewModelsOf(view))
                {
                    viewModel.OnHide();
                }

                view.gameObject.SetActive(false);
            }

            foreach (ViewConfiguration view in staying)
            {
                foreach (ViewModel viewModel in ViewModelsOf(view))
                {
                    if (resetData)
                    {
                        viewModel.ResetData(context);
                    }

                    viewModel.OnTransition();
                }
            }

            foreach (ViewConfiguration view in toShow)
            {
                _shownViews.Add(view);
                view.gameObject.SetActive(true);
                object viewContext = ContextFor(view);
                // Each view model has the context before any is shown, so that the data that a view model's OnShow
                // gives to those below it (a list's items) stays theirs; a state entered without one leaves each the
                // data it holds (the skill description popup's, which its selection message gave it).
                List<ViewModel> viewModels = ViewModelsOf(view);
                foreach (ViewModel viewModel in viewModels)
                {
                    // A list's item keeps the data of its list, which may have filled it before the view showed.
                    if (viewContext != null && viewModel.transform.parent.GetComponent<CollectionBinding>() == null)
                    {
                        viewModel.SetData(viewContext);
                    }
                }

                foreach (ViewModel viewModel in viewModels)
                {
                    viewModel.OnShow();
                }
            }
        }

        /// <summary>
        /// The view models of the view: those active in it and those that a bool of the view hides (below an ActiveBinding's
        /// object), which are shown and hidden with it; not the inactive ones that the view keeps to copy (a list's item).
        /// </summary>
        private static List<ViewModel> ViewModelsOf(ViewConfiguration view)
        {
            List<ViewModel> viewModels = new List<ViewModel>();
            foreach (ViewModel viewModel in view.GetComponentsInChildren<ViewModel>(true))
            {
                Transform hidden = viewModel.transform;
                while (hidden != view.transform && (hidden.gameObject.activeSelf || hidden.GetComponent<ActiveBinding>() != null))
                {
                    hidden = hidden.parent;
                }

                if (hidden == view.transform)
                {
                    viewModels.Add(viewModel);
                }
            }

            return viewModels;
        }

        private bool IsShownInCurrentStates(ViewConfiguration view)
        {
            foreach (string state in _layerStates.Values)
            {
                if (view.ShowOnStateList.Contains(state))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The context of the highest current state that shows the view.
        /// </summary>
        private object ContextFor(ViewConfiguration view)
        {
            object context = null;
            foreach (KeyValuePair<int, string> layerState in _layerStates)
            {
                if (view.ShowOnStateList.Contains(layerState.Value))
                {
                    _layerContexts.TryGetValue(layerState.Key, out context);
                }
            }

            return context;
        }

        /// <summary>
        /// Takes in the states and views found below this object that are not known yet; a new
        /// view stays hidden until a state shows it (the scene's own views once they have started, at the first Update).
        /// </summary>
        private void RegisterNewViews()
        {
            foreach (UIConfiguration configuration in GetComponentsInChildren<UIConfiguration>(true))
            {
                foreach (string state in configuration.States)
                {
                    if (!_possibleStateMap.ContainsKey(state))
                    {
                        _possibleStateMap.Add(state, configuration.Layer);
                    }
                }
            }

            foreach (ViewConfiguration view in GetComponentsInChildren<ViewConfiguration>(true))
            {
                if (_views.Contains(view))
                {
                    continue;
                }

                _views.Add(view);
                if (IsShownInCurrentStates(view))
                {
                    _shownViews.Add(view);
                    view.gameObject.SetActive(true);
                }
                else if (_viewsAwake)
                {
                    view.gameObject.SetActive(false);
                }
            }
        }
    }
}
