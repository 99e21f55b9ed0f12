/*
 * Combines the helper and camera component contracts and adds a mirror-camera flag; both parents
 * extend ISceneComponent, so an implementer supplies a single SceneObject property.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{

    public interface ICameraHelperComponent : IHelperComponent, ICameraComponent
    {
        bool UseMirrorCamera { get; }
    }
}
