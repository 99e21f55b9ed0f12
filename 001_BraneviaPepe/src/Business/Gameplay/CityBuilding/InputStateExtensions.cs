/*
 * Each PressState member is a distinct bit, so states can be combined, and Has is true only when
 * every bit of other is also set in origin, so an empty other always matches.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    [Flags]
    internal enum PressState
    {
        None = 0,
        Generic = 1 << 0,
        Pressed = 1 << 1,
        Clicked = 1 << 2,
        Pressing = 1 << 3,
        Released = 1 << 4
    }

    internal static class InputStateExtensions
    {
        public static bool Has(this InputState origin, InputState other)
        {
            return (origin & other) == other;
        }
    }
}
