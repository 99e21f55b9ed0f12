/*
 * Raises an EventLockCameraInput message with isLocked set to true or false, so callers can lock
 * or unlock camera input through the message router.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
	public class CityEditCameraBlock: MonoBehaviour
	{
		public void LockCamera()
		{
			MessageRouter.RaiseMessage(new EventLockCameraInput {isLocked = true});
		}

		public void UnlockCamera()
		{
			MessageRouter.RaiseMessage(new EventLockCameraInput {isLocked = false});
		}
	}
}
