/*
 * Reports through IsScrollItemVisible whether this item's position lies inside the rectangle of
 * the nearest ScrollRect at or above it. OnEnable caches the transforms once and starts as not
 * visible. OnDisable clears the flag, so the next enable looks up the parent again. Each
 * LateUpdate recomputes visibility but writes the binding only when the result changes.
 */
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Common
{
    public class ScrollItemVisibilityViewModel : ViewModel
    {
        public PropertyBinding<bool> IsScrollItemVisible;
        
        private ScrollRect _scrollRect;
        private RectTransform _thisRectTransform;
        private RectTransform _parentRectTransform;
        private Vector2 _worldPosition;
        private bool _initialized;

        public ScrollItemVisibilityViewModel()
        {
        }

        public void OnEnable()
        {
            Initialize();
        }

        public void OnDisable()
        {   
            Reset();
        }

        private void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            
            _initialized = true;
            _worldPosition = Vector2.zero;
            _thisRectTransform = GetComponent<RectTransform>();
            _scrollRect = GetComponentInParent<ScrollRect>();
            // Needs a ScrollRect on this object or an ancestor; without one, _scrollRect is null
            // and this line throws.
            _parentRectTransform = _scrollRect.GetComponent<RectTransform>();

            IsScrollItemVisible.Value = false;
        }

        private void Reset()
        {
            _initialized = false;
        }

        private void LateUpdate()
        {
            bool isVisible = IsVisible();
            // Writing only on change avoids setting the binding every frame.
            if (IsScrollItemVisible.Value != isVisible)
            {
                IsScrollItemVisible.Value = isVisible;
            }
        }

        private bool IsVisible()
        {
            if (!_initialized)
            {
                return false;
            }

            _worldPosition.x = _thisRectTransform.position.x;
            _worldPosition.y = _thisRectTransform.position.y;
            // No camera is passed, so the item's world x and y are tested as screen coordinates,
            // as on an overlay canvas.
            return RectTransformUtility.RectangleContainsScreenPoint(_parentRectTransform, _worldPosition);
        }
    }
}
