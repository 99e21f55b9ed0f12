/*
 * Forwards drag events from a child element to a parent ScrollRect, so a drag that starts on the
 * child can scroll the parent along the enabled axes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI
{
    public class ScrollRectDragTransfer : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        public ScrollRect Parent;

        public bool TransferHorizontal;
        public bool TransferVertical;


        public void OnBeginDrag(PointerEventData eventData)
        {
            if (Parent != null)
            {
                Parent.OnBeginDrag(eventData);
            }
        }

        /// <summary>
        /// A move is forwarded only when its delta on an enabled axis is non-zero; begin and end
        /// always pass through, so the parent's drag starts and finishes.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (Parent != null)
            {
                if (TransferHorizontal)
                {
                    if (Mathf.Abs(eventData.delta.x) > 0)
                    {
                        Parent.OnDrag(eventData);
                    }
                }
                if (TransferVertical)
                {
                    if (Mathf.Abs(eventData.delta.y) > 0)
                    {
                        Parent.OnDrag(eventData);
                    }
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (Parent != null)
            {
                Parent.OnEndDrag(eventData);
            }
        }

    }
}
