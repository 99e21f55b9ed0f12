/*
 * Singleton equality comparer for status effect types. It compares by value and hashes to the
 * enum's underlying integer, for use in hashed collections keyed by these types; the private
 * constructor leaves Instance as the only way to get one.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.Skills.Enumeration
{
    public class StatusEffectTypeEqualityComparer : IEqualityComparer<EStatusEffectType>
    {
        public static readonly StatusEffectTypeEqualityComparer
            Instance = new StatusEffectTypeEqualityComparer();


        private StatusEffectTypeEqualityComparer()
        {
        }


        public bool Equals(EStatusEffectType x, EStatusEffectType y)
        {
            return x == y;
        }

        public int GetHashCode(EStatusEffectType obj)
        {
            return (int) obj;
        }
    }
}
