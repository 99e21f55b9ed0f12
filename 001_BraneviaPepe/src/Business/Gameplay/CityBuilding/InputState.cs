/*
 * Tracks city-building input as combinable bit flags (holding, dragging, moving, touching).
 * TouchData carries one touch's position, movement delta, phase and finger id.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    [System.Flags]
    internal enum InputState
    {
        None = 0,
        Holding = 1 << 0,
        Dragging = 1 << 1,
        Moving = 1 << 2,
        Touching = 1 << 3,
    }

    public struct TouchData
    {
        public Vector2  Position;
        public Vector2  DeltaPosition;
        public TouchPhase Phase;
        public int FingerId;
    }
}
