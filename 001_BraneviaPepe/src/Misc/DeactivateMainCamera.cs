/*
 * Shows or hides the touch camera's GameObject through two parameterless methods. It broadcasts
 * MainCameraActiveValueChanged through MessageRouter whenever the state actually changes.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;

namespace Branevia.Pepe.Misc
{
    public class DeactivateMainCamera : UnityEngine.MonoBehaviour
    {
        private void EnableCamera()
        {
            SetCameraActiveValue(true);
        }

        private void DisableCamera()
        {
            SetCameraActiveValue(false);
        }

        private static void SetCameraActiveValue(bool activeValue)
        {
            // Returns without a message when there is no touch camera or target camera, or when
            // the camera's active-and-enabled state already equals the requested value, so
            // listeners hear only real changes.
            if (TouchCamera.TouchCameraInst == null
                || !TouchCamera.TouchCameraInst.TargetCamera
                || TouchCamera.TouchCameraInst.TargetCamera.isActiveAndEnabled == activeValue)
            {
                return;
            }

            TouchCamera.TouchCameraInst.TargetCamera.gameObject.SetActive(activeValue);
            MessageRouter.RaiseMessage(new MainCameraActiveValueChanged
            {
                ActiveValue = activeValue
            });
        }
    }
}
