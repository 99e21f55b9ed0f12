/*
 * Compares EPrankEffectResist values by equality and hashes them by their underlying integer
 * value. The private constructor makes the static Instance the only instance.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.Model
{
    public class PrankEffectResistEqualityComparer : IEqualityComparer<EPrankEffectResist>
    {
        public static readonly PrankEffectResistEqualityComparer Instance = new PrankEffectResistEqualityComparer();

        private PrankEffectResistEqualityComparer()
        {
        }

        public bool Equals(EPrankEffectResist x, EPrankEffectResist y)
        {
            return x == y;
        }

        public int GetHashCode(EPrankEffectResist obj)
        {
            return (int)obj;
        }
    }
}
