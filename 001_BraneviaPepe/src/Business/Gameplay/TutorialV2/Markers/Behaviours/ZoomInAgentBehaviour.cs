/*
 * Only on objects with a WorldTutorialMarker, Start raises an EventMoveTo for the object's
 * position and an EventZoomTo with zoom 0.15, once.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Messaging;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
	public class ZoomInAgentBehaviour : BaseTutorialMarkerBehavior
	{
		private bool _isValid;

		[UsedImplicitly]
		private void Start()
		{
			_isValid = gameObject.GetComponent<WorldTutorialMarker>() != null;
			if (_isValid)
			{
				// The world x and z coordinates become the message's 2D position, and the height
				// is dropped.
				var message = new EventMoveTo { position = new UnityEngine.Vector2(transform.position.x, transform.position.z) };
				MessageRouter.RaiseMessage(message);

				var msgZoom = new EventZoomTo { zoom = 0.15f };
				MessageRouter.RaiseMessage(msgZoom);
			}
		}
	}
}
