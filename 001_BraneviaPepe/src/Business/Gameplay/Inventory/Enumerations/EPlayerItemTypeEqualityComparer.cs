/*
 * Compares EPlayerItemType values directly and hashes each one by its integer value, for
 * collections keyed by this enum.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Enumerations
{
    public class EPlayerItemTypeEqualityComparer : IEqualityComparer<EPlayerItemType>
    {
        public bool Equals(EPlayerItemType x, EPlayerItemType y)
        {
            return x == y;
        }

        public int GetHashCode(EPlayerItemType obj)
        {
            return (int) obj;
        }
    }
}
