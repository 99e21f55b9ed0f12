/*
 * Exposes item data as an object and an Inject step that takes no arguments.
 */
using Branevia.Pepe.Core.PepePlatform.Mission;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.FakeItems
{
	public interface ITutorialItemWorker
	{
		object GetData();
		void Inject();
	}
}
