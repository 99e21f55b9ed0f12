/*
 * Forwards clicks on the tutorial overlay to the tutorial manager as an advance request, but only
 * while a Selectable on the same object is interactable; without one, clicks do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public class TutorialOverlayView : MonoBehaviour, IPointerClickHandler
    {
        private Selectable _selectable;

        [JetBrains.Annotations.UsedImplicitly]
        protected void Awake ()
        {
            _selectable = GetComponent<Selectable>();
        }

        public void OnPointerClick (PointerEventData eventData)
        {
            if (_selectable != null && _selectable.interactable)
            {
                TutorialManagerV2.Instance.OverlayRequestAdvance ();
            }
        }
    }
}
