/*
 * Manages buff visual effects on a target scene object: add, remove, purge, and update with a
 * change count.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    public interface IBuffVfxManager
    {
        void AddBuffVfx(ISceneObject targetSceneObject);
        void RemoveBuffVfx(ISceneObject targetSceneObject);
        void UpdateBuffVfx(ISceneObject targetSceneObject, int changeCount);
        void PurgeBuffVfx(ISceneObject targetSceneObject);
    }
}
