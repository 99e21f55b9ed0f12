/*
 * An effect that can be played and stopped, that says whether it is persistent, and that passes
 * itself to VfxFinished when it completes.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx
{
	public interface IPrankVfxComponent
	{
		event Action<IPrankVfxComponent> VfxFinished;
		bool IsPersistent { get; }
		void Play();
		void Stop();
	}
}
