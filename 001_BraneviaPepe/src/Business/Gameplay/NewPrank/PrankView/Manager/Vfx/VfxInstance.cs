/*
 * Wraps a playing effect so that Stop can be called more than once: the first call stops the
 * effect and drops the reference, and later calls do nothing.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx
{
    public class VfxInstance : IPlayingVfxSceneObject
    {
        private IPlayingVfxSceneObject _playingVfx;

        public VfxInstance(IPlayingVfxSceneObject playingVfx)
        {
            _playingVfx = playingVfx;
        }

        public void Stop()
        {
            if (_playingVfx != null)
            {
                _playingVfx.Stop();
                _playingVfx = null;
            }
        }
    }
}
