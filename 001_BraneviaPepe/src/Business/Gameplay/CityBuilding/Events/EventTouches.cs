/*
 * Drag gesture messages for start, per-frame update and end, each with a screen position; update
 * and end also carry pixel and inch deltas. A payload-free message requests forced dragging.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class EventStartDragging
    {
        public Vector2 ScreenCoord { get; set; }
    }

    public class EventDragging
    {
        public Vector2 ScreenCoord { get; set; }
        public Vector2 ScreenDelta { get; set; }
        public Vector2 InchDelta { get; set; }
    }

    public class EventEndDragging
    {
        public Vector2 ScreenCoord { get; set; }
        public Vector2 ScreenDelta { get; set; }
        public Vector2 InchDelta { get; set; }
    }

    public class EventForceDraggingImmediate
    {
    }
}
