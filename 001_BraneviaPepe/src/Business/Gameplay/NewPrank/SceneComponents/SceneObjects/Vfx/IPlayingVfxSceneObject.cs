/*
 * A handle to an effect that is playing, whose one operation stops it;
 * IVfxSceneObject.PlayPersistent returns it.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx
{
	public interface IPlayingVfxSceneObject
	{
		void Stop();
	}
}
