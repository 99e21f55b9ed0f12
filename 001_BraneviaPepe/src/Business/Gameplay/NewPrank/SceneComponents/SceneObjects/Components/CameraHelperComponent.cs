using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// A camera of the battle scene that the maestro camera can switch to.
    /// </summary>
    public class CameraHelperComponent : HelperComponent, ICameraHelperComponent
    {
        public bool UseMirrorCamera { get; set; } = true;

        public Camera GetCamera()
        {
            return GetComponent<Camera>();
        }
    }
}
