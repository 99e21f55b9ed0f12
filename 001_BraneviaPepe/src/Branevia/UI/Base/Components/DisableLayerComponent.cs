using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.UI.Base.Components
{
    /// <summary>
    /// A click on its object leaves the given layer's UI state (closes a popup).
    /// </summary>
    public class DisableLayerComponent : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private int _layer;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled)
            {
                UIManager.Instance.DisableLayer(_layer);
            }
        }
    }
}
