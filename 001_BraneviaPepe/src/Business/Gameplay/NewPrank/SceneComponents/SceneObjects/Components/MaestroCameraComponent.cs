using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// The battle's camera: which scene camera is shown, and where scene objects appear through
    /// it. With the mirror camera the scene is seen flipped around the mirror reference.
    /// </summary>
    public class MaestroCameraComponent : MonoBehaviour
    {
        private GameObject _mirrorCameraReference;
        private bool _useMirrorCamera;

        public Camera CurrentCamera { get; private set; }

        /// <summary>
        /// Shows the given camera instead of the current one.
        /// </summary>
        public void SwitchToCamera(Camera camera, GameObject mirrorCameraReference, bool enableCamera, bool useMirrorCamera)
        {
            if (CurrentCamera != null && CurrentCamera != camera)
            {
                CurrentCamera.enabled = false;
            }

            CurrentCamera = camera;
            if (CurrentCamera != null)
            {
                CurrentCamera.enabled = enableCamera;
            }

            _mirrorCameraReference = mirrorCameraReference;
            _useMirrorCamera = useMirrorCamera;
        }

        public Vector3 GetObjectRenderingPosition(GameObject sceneObject)
        {
            return _useMirrorCamera ? GetObjectMirrorPosition(sceneObject) : sceneObject.transform.position;
        }

        /// <summary>
        /// The object's position flipped around the mirror reference, as the mirror camera shows
        /// it; the position itself without a reference.
        /// </summary>
        public Vector3 GetObjectMirrorPosition(GameObject sceneObject)
        {
            Vector3 position = sceneObject.transform.position;
            if (_mirrorCameraReference == null)
            {
                return position;
            }

            float mirrorX = _mirrorCameraReference.transform.position.x;
            return new Vector3(2f * mirrorX - position.x, position.y, position.z);
        }

        public Vector2 GetObjectScreenPosition(GameObject sceneObject, Vector3 worldOffset)
        {
            if (CurrentCamera == null)
            {
                return Vector2.zero;
            }

            Vector3 screenPosition = CurrentCamera.WorldToScreenPoint(GetObjectRenderingPosition(sceneObject) + worldOffset);
            return new Vector2(screenPosition.x, screenPosition.y);
        }
    }
}
