/*
 * Declares visual-effect playback. Effects are registered under a vfxId with AddVfxPrefab, and
 * each play method takes the same kind of id plus either a helper id string or an ISceneObject.
 * One-shot variants return nothing, while persistent ones return a VfxInstance, the only handle
 * this interface gives to such an effect.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx
{
    public interface IVfxManager
    {
        void AddVfxPrefab(string vfxId, IVfxSceneObject vfxSceneObject);

        void PlayVfxOneShotAndFollow(string vfxId, string helperId);
        void PlayVfxOneShotAndFollow(string vfxId, ISceneObject sceneTarget);
        void PlayVfxOneShotAtPosition(string vfxId, string helperId);
        void PlayVfxOneShotOnGround(string vfxId, ISceneObject sceneTarget);
        VfxInstance PlayVfxPersistentAndFollow(string vfxId, ISceneObject followSceneObject);
        VfxInstance PlayVfxPersistentAtPosition(string vfxId, ISceneObject followSceneObject);
    }
}
