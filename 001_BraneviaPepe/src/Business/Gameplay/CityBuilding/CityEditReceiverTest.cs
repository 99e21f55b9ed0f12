/*
 * Registers empty handlers for the city-edit input events through MessageRouter: tap, drag start,
 * drag, drag end, and rotate/zoom. Each event reaches its handler and is taken without any action.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{

    public class CityEditReceiverTest : MonoBehaviour
    {
        /// <summary>
        /// Listeners are added in Start, so events raised before this object's first frame are not
        /// received.
        /// </summary>
        private void Start()
        {
            MessageRouter.AddListener<EventTapping>(OnTapping);
            MessageRouter.AddListener<EventDragging>(OnDragging);
            MessageRouter.AddListener<EventStartDragging>(OnDraggingStart);
            MessageRouter.AddListener<EventEndDragging>(OnDraggingEnd);
            MessageRouter.AddListener<EventRotateAndZoom>(OnZoom);
        }

        private void OnTapping(EventTapping evt)
        {
        }
        private void OnDragging(EventDragging evt)
        {
        }

        private void OnDraggingStart(EventStartDragging evt)
        {
        }
        private void OnDraggingEnd(EventEndDragging evt)
        {
        }
        private void OnZoom(EventRotateAndZoom evt)
        {
        }
    }
}
