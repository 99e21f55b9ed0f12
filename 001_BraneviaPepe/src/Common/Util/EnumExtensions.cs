/*
 * Flag tests on any enum value, with both sides widened to ulong; a flag counts as present when
 * every one of its bits is set in keys.
 */
using System;

namespace Branevia.Pepe.Common.Util
{
    public static class EnumExtensions
    {
        public static bool Any(this Enum keys, params Enum[] flags)
        {
            ulong keyBits = Convert.ToUInt64(keys);
            for (int i = 0; i < flags.Length; i++)
            {
                ulong flagBits = Convert.ToUInt64(flags[i]);
                // Example: keys 3 (bits 1 and 2) with flags 2 and 4: 3 & 2 equals 2, so Any
                // returns true, while All fails on 4. A zero flag always matches.
                if ((keyBits & flagBits) == flagBits)
                    return true;
            }
            return false;
        }

        public static bool All(this Enum keys, params Enum[] flags)
        {
            ulong keyBits = Convert.ToUInt64(keys);
            // With no flags given, All returns true and Any returns false.
            bool result = true;
            for (int i = 0; i < flags.Length; i++)
            {
                ulong flagBits = Convert.ToUInt64(flags[i]);
                result &= ((keyBits & flagBits) == flagBits);
            }
            return result;
        }
    }
}
