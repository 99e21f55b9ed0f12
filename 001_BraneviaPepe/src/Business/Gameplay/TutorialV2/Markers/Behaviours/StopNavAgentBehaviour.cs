/*
 * Keeps a city character still while its tutorial marker is active. Start saves the character's
 * ForceStopMoving flag and then sets it, and Release puts the saved value back.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
	public class StopNavAgentBehaviour : BaseTutorialMarkerBehavior
	{
		private CityCharacterControl _charController;
		private bool _stopMove;

		[UsedImplicitly]
		private void Start()
		{
			_charController = gameObject.GetComponent<CityCharacterControl>();
			_stopMove = _charController.ForceStopMoving;
			_charController.ForceStopMoving = true;
		}

		public override void Release()
		{
			_charController.ForceStopMoving = _stopMove;
			base.Release();
		}
	}
}
