/*
 * Turns the camera to the marked object once, when the component starts. Home-screen slot markers
 * ask their slot to centre the camera. World markers raise a move message built from the object's
 * position. Any other object only logs an error. Nothing is undone on Release.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.HomeScreen;
using Branevia.Messaging;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
	public class LookAtBehaviour : BaseTutorialMarkerBehavior
	{
		[UsedImplicitly]
		private void Start()
		{
			if (GetComponent<HomeScreenSlotTutorialMarker>() != null)
			{
				var slot = GetComponent<BaseHomeScreenSlot>();
				if (slot != null)
				{
					slot.CentralizeCameraOnObject();
				}
				else
				{
					Debug.LogErrorFormat("[LookAtBehaviour] '{0}' has not a 'BaseHomeScreenSlot' component!", gameObject.name);
				}
			}
			else if (GetComponent<WorldTutorialMarker>() != null)
			{
				// The camera target is placed 10 units behind on z so the object is framed in
				// front of the camera.
				var message = new EventMoveTo { position = new Vector2(transform.position.x, transform.position.z + -10f) };
				// The world x and z become the message's two-dimensional position, and the height
				// is dropped.
				MessageRouter.RaiseMessage(message);
			}
			else
			{
				Debug.LogErrorFormat("[LookAtBehaviour] '{0}' is not a valid tutorial marker for this behaviour!", gameObject.name);
			}
		}
	}
}
