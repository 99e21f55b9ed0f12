/*
 * Centres or left-aligns a horizontal list's pivot from the bound list's length and then scrolls
 * to the left edge.
 */
using System.Collections;
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(IList))]
    public class HorizontalPivotAlignmentBinding : Binding
    {
        private const float _leftPivotPos = 0f;
        private const float _centerPivotPos = 0.5f;
        
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private RectTransform _rectTransform;
        /// <summary>
        /// Lists with at least this many elements keep the pivot at the left.
        /// </summary>
        [SerializeField, Range(0, 20), Tooltip("How many list elements are necessary to keep the pivot aligned to the left?")]
        private int _minCountToAlignLeft = 5;
        
        protected override void SetValue(object obj)
        {
            var list = obj as IList;
            // Values that are not an IList are ignored.
            if (list == null)
                return;

            var pivot = _rectTransform.pivot;
            // With the default of 5, a 3-element list gets pivot.x 0.5 and a 5-element list gets
            // 0.
            pivot.x = list.Count < _minCountToAlignLeft ? _centerPivotPos : _leftPivotPos;
            _rectTransform.pivot = pivot;
            _scrollRect.horizontalNormalizedPosition = 0f;
        }
    }
}
