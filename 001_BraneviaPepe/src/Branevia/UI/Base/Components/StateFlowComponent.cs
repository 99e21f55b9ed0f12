using Branevia.Messaging;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.UI.Base.Components
{
    /// <summary>
    /// Puts a state in place of the next click's flow.
    /// </summary>
    public class StateFlowComponentInjectStateMessage
    {
        public string State;
    }

    /// <summary>
    /// A click on its object changes the UI through its states, one after the other (one per
    /// layer, say closing a popup and opening a screen). A state injected by a
    /// StateFlowComponentInjectStateMessage while the object is enabled is used once instead.
    /// </summary>
    public class StateFlowComponent : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField, UIState]
        private string[] _states = new string[0];

        private string _injectedState;

        protected virtual void OnEnable()
        {
            MessageRouter.AddListener<StateFlowComponentInjectStateMessage>(OnInjectState);
        }

        protected virtual void OnDisable()
        {
            MessageRouter.RemoveListener<StateFlowComponentInjectStateMessage>(OnInjectState);
        }

        public virtual void OnPointerClick(PointerEventData pEventData)
        {
            if (!enabled)
            {
                return;
            }

            if (!string.IsNullOrEmpty(_injectedState))
            {
                string state = _injectedState;
                _injectedState = null;
                UIManager.Instance.ChangeState(state);
                return;
            }

            for (int i = 0; i < _states.Length; i++)
            {
                UIManager.Instance.ChangeState(_states[i]);
            }
        }

        private void OnInjectState(StateFlowComponentInjectStateMessage message)
        {
            _injectedState = message.State;
        }
    }
}
