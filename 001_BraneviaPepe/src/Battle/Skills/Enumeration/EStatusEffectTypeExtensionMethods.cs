/*
 * Two helpers on status effect types: a membership test on a plain array, and a mapping that flips
 * an up effect to its matching down effect and back.
 */
namespace Branevia.Pepe.Battle.Skills.Enumeration
{
    public static class EStatusEffectTypeExtensionMethods
    {
        /// <summary>
        /// Linear scan; an empty array gives false, and a null array throws NullReferenceException
        /// on Length.
        /// </summary>
        public static bool Contains(this EStatusEffectType[] statusEffectTypes, EStatusEffectType statusEffectType)
        {
            for (int i = 0; i < statusEffectTypes.Length; i++)
            {
                if (statusEffectTypes[i] == statusEffectType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each of the twelve stat and chance types maps to its opposite, so converting twice
        /// returns the input, e.g. AttackUp → AttackDown → AttackUp. Every other type, such as
        /// Taunt or Stun, yields None, so callers must check for None before using the result.
        /// </summary>
        public static EStatusEffectType GetConvertedType(this EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp: return EStatusEffectType.AttackDown;
                case EStatusEffectType.DefenseUp: return EStatusEffectType.DefenseDown;
                case EStatusEffectType.SpeedUp: return EStatusEffectType.SpeedDown;
                case EStatusEffectType.CounterChanceUp: return EStatusEffectType.CounterChanceDown;
                case EStatusEffectType.CriticalChanceUp: return EStatusEffectType.CriticalChanceDown;
                case EStatusEffectType.DodgeChanceUp: return EStatusEffectType.DodgeChanceDown;
                case EStatusEffectType.AttackDown: return EStatusEffectType.AttackUp;
                case EStatusEffectType.DefenseDown: return EStatusEffectType.DefenseUp;
                case EStatusEffectType.SpeedDown: return EStatusEffectType.SpeedUp;
                case EStatusEffectType.CounterChanceDown: return EStatusEffectType.CounterChanceUp;
                case EStatusEffectType.CriticalChanceDown: return EStatusEffectType.CriticalChanceUp;
                case EStatusEffectType.DodgeChanceDown: return EStatusEffectType.DodgeChanceUp;
            }
            return EStatusEffectType.None;
        }
    }
}
