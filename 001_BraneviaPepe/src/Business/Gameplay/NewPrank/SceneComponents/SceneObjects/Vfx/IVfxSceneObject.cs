/*
 * Extends ISceneObject with two ways to play an effect: one-shot, or persistent, where the
 * returned IPlayingVfxSceneObject lets the caller stop it later.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx
{
    /// <summary>
    /// The callback receives the finishing scene object, so one handler can tell several objects
    /// apart.
    /// </summary>
    public delegate void OnVfxFinishedCallback(IVfxSceneObject callback);

    public interface IVfxSceneObject : ISceneObject
    {
        // Is currently playing a one-shot or persistent VFX
        bool IsActive { get; }
        
        void PlayOneShot(OnVfxFinishedCallback callback);

        IPlayingVfxSceneObject PlayPersistent(OnVfxFinishedCallback callback);
    }
}
