/*
 * Equality comparer for EGlobalPrankVariable that compares with == and uses the enum's integer
 * value as its hash. One shared Instance is exposed, and the constructor is private.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.DataImport
{
    public class GlobalPrankVariableEqualityComparer : IEqualityComparer<EGlobalPrankVariable>
    {
        private GlobalPrankVariableEqualityComparer() {}

        public bool Equals(EGlobalPrankVariable x, EGlobalPrankVariable y)
        {
            return x == y;
        }

        public int GetHashCode(EGlobalPrankVariable obj)
        {
            return (int) obj;
        }

        public static GlobalPrankVariableEqualityComparer Instance = new GlobalPrankVariableEqualityComparer();
    }
}
