using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// A view model over a scroll list that can bring one of the list's items to the middle.
    /// </summary>
    public class ScrollableViewModel : ViewModel
    {
        [SerializeField]
        protected ScrollRect _scrollRect;

        /// <summary>
        /// Scrolls so that the content's child at index sits in the middle of the viewport, as far
        /// as the content reaches.
        /// </summary>
        protected void CentralizeScrollRectOnChild(int index)
        {
            ScrollRect scrollRect = _scrollRect != null ? _scrollRect : GetComponentInChildren<ScrollRect>(true);
            if (scrollRect == null || scrollRect.content == null || index < 0 || index >= scrollRect.content.childCount)
            {
                return;
            }

            RectTransform content = scrollRect.content;
            RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
            RectTransform child = (RectTransform)content.GetChild(index);

            if (scrollRect.horizontal)
            {
                float scrollable = content.rect.width - viewport.rect.width;
                float childCenter = child.localPosition.x + (0.5f - child.pivot.x) * child.rect.width + content.pivot.x * content.rect.width;
                if (scrollable > 0f)
                {
                    scrollRect.horizontalNormalizedPosition = Mathf.Clamp01((childCenter - viewport.rect.width * 0.5f) / scrollable);
                }
            }

            if (scrollRect.vertical)
            {
                float scrollable = content.rect.height - viewport.rect.height;
                float childCenterFromTop = (1f - content.pivot.y) * content.rect.height - (child.localPosition.y + (0.5f - child.pivot.y) * child.rect.height);
                if (scrollable > 0f)
                {
                    scrollRect.verticalNormalizedPosition = 1f - Mathf.Clamp01((childCenterFromTop - viewport.rect.height * 0.5f) / scrollable);
                }
            }
        }
    }
}
