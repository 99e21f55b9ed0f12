using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    /// <summary>
    /// Hides the city's objects and world canvases that are out of the main camera's view, and
    /// shows them again when they come back into it.
    /// </summary>
    public class CityBuilderObjectCulling : MonoBehaviour
    {
        private static CityBuilderObjectCulling _instance;

        private readonly List<Transform> _objects = new List<Transform>();
        private readonly List<Canvas> _canvases = new List<Canvas>();

        /// <summary>
        /// How far past the screen's edges (as a share of it) an object still counts as in view.
        /// </summary>
        [SerializeField] private float _margin = 0.1f;

        public static CityBuilderObjectCulling Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("CityBuilderObjectCulling");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<CityBuilderObjectCulling>();
                }

                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }

            _instance = this;
        }

        public void RegisterObject(Transform target)
        {
            if (target != null && !_objects.Contains(target))
            {
                _objects.Add(target);
            }
        }

        /// <summary>
        /// Stops culling the object and leaves it shown.
        /// </summary>
        public void UnregisterObject(Transform target)
        {
            if (_objects.Remove(target) && target != null)
            {
                SetVisible(target, true);
            }
        }

        public void RegisterCanvas(Canvas canvas)
        {
            if (canvas != null && !_canvases.Contains(canvas))
            {
                _canvases.Add(canvas);
            }
        }

        /// <summary>
        /// Stops culling the canvas; whether it shows is then the caller's.
        /// </summary>
        public void UnregisterCanvas(Canvas canvas)
        {
            _canvases.Remove(canvas);
        }

        private void LateUpdate()
        {
            var camera = Camera.main;
            if (camera == null)
            {
                return;
            }

            _objects.RemoveAll(o => o == null);
            _canvases.RemoveAll(c => c == null);

            for (int i = 0; i < _objects.Count; i++)
            {
                SetVisible(_objects[i], IsInView(camera, _objects[i].position));
            }

            for (int i = 0; i < _canvases.Count; i++)
            {
                _canvases[i].enabled = IsInView(camera, _canvases[i].transform.position);
            }
        }

        private bool IsInView(Camera camera, Vector3 position)
        {
            Vector3 viewport = camera.WorldToViewportPoint(position);
            return viewport.z > 0 &&
                   viewport.x >= -_margin && viewport.x <= 1 + _margin &&
                   viewport.y >= -_margin && viewport.y <= 1 + _margin;
        }

        private static void SetVisible(Transform target, bool visible)
        {
            var renderers = target.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = visible;
            }
        }
    }
}
