/*
 * Keeps a list of toggles in step with the UI state. The first entry whose State is the current UI
 * state is switched on and all the others off. The check runs on enable, on animator state exit
 * and, when _refreshOnStateChange is set, after each UIManager view-state change. If no entry
 * matches, the toggles keep their current values.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Animation;
using Branevia.Pepe.Common.Util.UI;
using Branevia.UI.Base;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Common
{
    public class UIStateBasedToggleSelector : MonoBehaviour, IAnimatorStateExitHandler
    {
        [SerializeField]
        [UsedImplicitly]
        private bool _refreshOnStateChange;
        [SerializeField]
        [UsedImplicitly]
        private List<UIStateToggleInfo> _togglesList;
        
        [UsedImplicitly]
        private void OnEnable()
        {
            if (_refreshOnStateChange)
            {
                UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChanged;
            }
            
            CheckToggle();
        }

        private void OnDisable()
        {
            // Removes the handler every time, even if it was never added; removing an absent
            // handler from a C# event does nothing.
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChanged;
        }

        private void OnAfterViewStateChanged(string previousState, string currentState, int layer, object context)
        {
            CheckToggle();
        }

        private void CheckToggle()
        {
            UIStateToggleInfo toggleInfo = _togglesList.FirstOrDefault(i => UIManagerUtils.IsAtUIState(i.State));
            // When nothing matches, no toggle is changed, so the last selection stays.
            if (toggleInfo != null)
            {
                for (int i = 0; i < _togglesList.Count; i++)
                {
                    // Compared by reference, so when two entries share a State only the first is
                    // switched on.
                    _togglesList[i].Toggle.isOn = _togglesList[i] == toggleInfo;
                }
            }
        }

        public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            CheckToggle();
        }
    }
	
    [System.Serializable]
    public class UIStateToggleInfo
    {
        public string State;
        public Toggle Toggle;
    }
}
