/*
 * Messages for a combined rotate-and-zoom gesture and for broadcasting the camera's resulting
 * zoom, rotation, position and default zoom.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class EventRotateAndZoom
    {
        public float ZoomAmount	{ get; set; }
        public float RotationAmount { get; set; }
    }
    
    public class EventCameraUpdate
    {
        public float Zoom;
        public UnityEngine.Quaternion Rotation;
        public UnityEngine.Vector3 Position;
        public float ZoomDefault;
    }

}
