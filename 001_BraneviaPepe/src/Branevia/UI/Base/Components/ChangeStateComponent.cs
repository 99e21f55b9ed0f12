using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.UI.Base.Components
{
    /// <summary>
    /// A click on its object changes the UI to the given state, while the component is enabled.
    /// </summary>
    public class ChangeStateComponent : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField, UIState]
        protected string _state;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled)
            {
                Execute();
            }
        }

        protected virtual void Execute()
        {
            UIManager.Instance.ChangeState(_state);
        }
    }
}
