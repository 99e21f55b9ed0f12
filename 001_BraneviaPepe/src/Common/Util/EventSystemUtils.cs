/*
 * Tests whether a screen point or pointer event hits anything the current EventSystem can raycast,
 * and can count only hits on the UI layer. The Vector2 overload wraps the point in
 * PointerEventData and hands it to the second overload; both return false when no EventSystem
 * exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.Pepe.Common.Util
{
    public static class EventSystemUtils
    {
        #region Private data

        /// <summary>
        /// One list is shared by every call and cleared each time, so no query allocates; each call
        /// overwrites the results of the one before.
        /// </summary>
        private static readonly List<RaycastResult> _cachedRaycastResults = new List<RaycastResult>();
        /// <summary>
        /// Resolved once. If no layer is named UI, NameToLayer returns -1 and nothing matches in
        /// uiLayerOnly mode.
        /// </summary>
        private static readonly int _uiLayer = LayerMask.NameToLayer("UI");

        #endregion

        #region Public methods

        public static bool IsPointerOverUIObject(Vector2 screenPosition, bool uiLayerOnly)
        {
            if (EventSystem.current == null)
                return false;

            var eventDataCurrentPosition = new PointerEventData(EventSystem.current) {position = screenPosition};
            return IsPointerOverUIObject(eventDataCurrentPosition, uiLayerOnly);
        }
        
        public static bool IsPointerOverUIObject(PointerEventData eventData, bool uiLayerOnly)
        {
            if (EventSystem.current == null)
                return false;
            
            _cachedRaycastResults.Clear();
            EventSystem.current.RaycastAll(eventData, _cachedRaycastResults);

            if (!uiLayerOnly)
                return _cachedRaycastResults.Count > 0;

            for (int i = 0; i < _cachedRaycastResults.Count; i++)
            {
                if (_cachedRaycastResults[i].gameObject.layer == _uiLayer)
                    return true;
            }

            return false;
        }

        #endregion
    }
}
