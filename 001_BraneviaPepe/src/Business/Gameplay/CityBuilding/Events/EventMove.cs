/*
 * Camera panning messages: a screen move with pixel and inch deltas, a world-space move, a move to
 * a screen position with its end signal, zoom-to, and a focus shift.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class EventMove
    {
        public Vector2 ScreenPos { get; set; }
        public Vector2 ScreenDelta { get; set; }
        public Vector2 InchDelta { get; set; }
    }

    public class EventMoveConstant
    {
        public Vector3 WorldDelta { get; set; }
    }

    public class EventMoveTo
    {
    	public Vector2 position { get; set; }
    }
    
    public class EventMoveToEnded
    {
    }
    
    public class EventZoomTo
    {
    	public float zoom { get; set; }
    }

    public class EventFocus
    {
        public Vector2 ScreenDelta { get; set; }
        public Vector2 InchDelta { get; set; }
    }
}
