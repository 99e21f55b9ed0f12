/*
 * Keeps a single static UICamera and uses its camera to test whether a RectTransform is on screen.
 * Awake registers the first instance and destroys the GameObject of any later one. OnDestroy
 * clears the registration.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Branevia.Pepe.Business.UI
{
    [RequireComponent(typeof(Camera))]
    public class UICamera : MonoBehaviour
    {
        private static      UICamera          _instance      = null;
        private             Rect              _screenBounds;
        private             Camera            _camera;
        /// <summary>
        /// Shared static buffer filled by GetWorldCorners, so each visibility check avoids
        /// allocating.
        /// </summary>
        private static readonly Vector3[]     _corners = new Vector3[4];

        public static UICamera Instance
        {
            get { return _instance; }
        }

        public static bool IsVisible(RectTransform rect)
        {
            // With no registered camera, every rect counts as visible.
            return _instance == null ? true : _instance.IsOnViewport(rect);
        }

        public static Transform GetCameraTransform()
        {
            return _instance.transform;
        }

        private bool IsOnViewport(RectTransform rect)
        {
            rect.GetWorldCorners(_corners);
            // Unity orders the world corners bottom-left, top-left, top-right, bottom-right, so
            // this tests the top-left and bottom-right corners. One of them projecting inside the
            // screen is enough.
            return _screenBounds.Contains(_instance._camera.WorldToScreenPoint(_corners[1])) ||
                   _screenBounds.Contains(_instance._camera.WorldToScreenPoint(_corners[3]));
        }

        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                _camera = GetComponent<Camera>();
                // Screen bounds are captured once, so later resolution changes are not reflected
                // in IsOnViewport.
                _screenBounds = new Rect(0, 0, Screen.width, Screen.height);
                _instance = this;
            }
        }

        private void OnDestroy()
        {
            // Also runs when a duplicate is destroyed in Awake, so only the instance that owns the
            // reference clears it.
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
