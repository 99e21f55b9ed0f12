/*
 * Sizes a RectTransform as a fraction of the area spanned by its anchors. A float applies to both
 * axes, while a Vector2 or Vector3 gives x and y separately with z ignored. Each axis changes only
 * when its flag is set, and the component also runs in edit mode.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(Vector2), typeof(Vector3), typeof(float))]
    [ExecuteInEditMode]
    public class RectNormalizedSizeDeltaBinding : Binding
    {
        [SerializeField] [UsedImplicitly]
        private bool _updateX;
        [SerializeField] [UsedImplicitly]
        private bool _updateY;

        /// <summary>
        /// Holds GetComponent&lt;RectTransform&gt; as a delegate, since component lookups can't be
        /// made from a MonoBehaviour constructor.
        /// </summary>
        private readonly LazyObject<RectTransform> _rect;

        protected RectNormalizedSizeDeltaBinding()
        {
            _rect = new LazyObject<RectTransform>(GetComponent<RectTransform>);
        }

        protected override void SetValue(object obj)
        {
            base.SetValue(obj);
            float newWidthPercentage;
            float newHeightPercentage;
            // Unsupported types return after base.SetValue and leave the size unchanged.
            if (obj is float)
            {
                var size = (float) obj;
                newWidthPercentage = size;
                newHeightPercentage = size;
            }
            else if (obj is Vector2)
            {
                var size = (Vector2) obj;
                newWidthPercentage = size.x;
                newHeightPercentage = size.y;
            }
            else if (obj is Vector3)
            {
                var size = (Vector3) obj;
                newWidthPercentage = size.x;
                newHeightPercentage = size.y;
            }
            else
            {
                return;
            }

            var rectAnchor = GetAnchorPoints(_rect.Value);
            // For example, an anchor area of 400 × 300 with the value (0.5, 1) gives 200 × 300.
            var requiredWidth = newWidthPercentage * rectAnchor.width;
            var requiredHeight = newHeightPercentage * rectAnchor.height;

            if (_updateX)
            {
                _rect.Value.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, requiredWidth);
            }

            if (_updateY)
            {
                _rect.Value.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, requiredHeight);
            }
        }

        /// <summary>
        /// Scratch buffer for GetLocalCorners, shared by every instance.
        /// </summary>
        private static readonly Vector3[] _corners = new Vector3[4];

        /// <summary>
        /// GetLocalCorners fills bottom-left, top-left, top-right and bottom-right. Removing
        /// offsetMin and offsetMax from those corners leaves the anchor area in local space. For
        /// example, x from -100 to 100 with offsetMin.x -20 and offsetMax.x 20 gives a width of
        /// 160.
        /// </summary>
        private static Rect GetAnchorPoints(RectTransform rectTransform)
        {
            rectTransform.GetLocalCorners(_corners);

            var extraLeft = rectTransform.offsetMin.x;
            var extraBot = rectTransform.offsetMin.y;
            var extraRight = rectTransform.offsetMax.x;
            var extraTop = rectTransform.offsetMax.y;

            var bottomLeft = _corners[0];
            var topLeft = _corners[1];
            var bottomRight = _corners[3];

            return new Rect(
                bottomLeft.x - extraLeft,
                bottomLeft.y - extraBot,
                bottomRight.x - extraRight - bottomLeft.x + extraLeft,
                topLeft.y - extraTop - bottomLeft.y + extraBot);
        }
    }
}
