/*
 * Declares a scene component that exposes a Unity Camera.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface ICameraComponent : ISceneComponent
    {
        Camera GetCamera();
    }
}
