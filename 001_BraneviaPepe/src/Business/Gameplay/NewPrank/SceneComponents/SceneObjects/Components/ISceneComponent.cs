/*
 * Declares the base contract for components: each one exposes its owning ISceneObject.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface ISceneComponent
    {
        ISceneObject SceneObject { get; }
    }
}
