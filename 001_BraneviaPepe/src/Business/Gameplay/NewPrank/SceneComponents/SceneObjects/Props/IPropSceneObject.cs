/*
 * Declares a prop scene object that is spawned with a PropRecycleCallback, can be recycled, and
 * reports IsActive; the callback receives the prop itself.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Props
{
    public delegate void PropRecycleCallback(IPropSceneObject propSceneObject);

    public interface IPropSceneObject : ISceneObject
    {
        bool IsActive { get; }

        void Spawn(PropRecycleCallback callback);

        void Recycle();
    }
}
