using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings.Util
{
    /// <summary>
    /// A scroll rect that tells whether it is being dragged.
    /// </summary>
    public class PepeScrollRect : ScrollRect
    {
        public bool IsDragging { get; private set; }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            IsDragging = true;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            IsDragging = false;
        }
    }
}
