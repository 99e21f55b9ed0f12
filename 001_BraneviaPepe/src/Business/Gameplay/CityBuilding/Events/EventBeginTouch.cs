/*
 * Message carrying the screen position where a touch begins.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class EventBeginTouch
    {
        public Vector2 ScreenCoord { get; set; }
    }
}
