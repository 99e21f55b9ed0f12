using System;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// Maps a server enum onto the client enum of the same member names (BEING_CONTESTED to
    /// BeingContested); an unknown name gives the client enum's first member.
    /// </summary>
    internal static class ThriftNames
    {
        public static T ToEnum<T>(Enum value) where T : struct
        {
            T result;
            if (value != null && Enum.TryParse(value.ToString().Replace("_", string.Empty), true, out result))
            {
                return result;
            }

            return default(T);
        }
    }
}
