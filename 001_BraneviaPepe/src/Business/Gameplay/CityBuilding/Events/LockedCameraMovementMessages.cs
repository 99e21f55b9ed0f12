/*
 * Flag messages that lock or unlock camera input, movement and zoom separately.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class EventLockCameraInput
    {
        public bool isLocked;
    }
    public class EventLockCameraMovement
    {
        public bool Lock;
    }
     public class EventLockCameraZoom
    {
        public bool Lock;
    }
}
