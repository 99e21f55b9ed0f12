/*
 * Maps each status effect type to the handler that applies and removes it. Stat changes, tag-style
 * effects and heal over time share single handler instances created once in the static
 * constructor. Damage over time gets a new handler on every call. Any type not listed throws
 * ArgumentOutOfRangeException.
 */
using Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public static class StatusEffectHandlerFactory
    {
        /// <summary>
        /// These shared instances serve every effect of their types, so any state a handler kept
        /// would be shared across all of those effects.
        /// </summary>
        private static readonly StatChangeStatusEffectHandler _statChangeHandler;
        private static readonly TagModifierStatusEffectHandler _tagModifierHandler;
        private static readonly HealOverTimeStatusEffectHandler _hotHandler;

        /// <summary>
        /// Runs once before the first use of the class, so GetHandler never returns null for the
        /// cached cases.
        /// </summary>
        static StatusEffectHandlerFactory()
        {
            _statChangeHandler = new StatChangeStatusEffectHandler();
            _tagModifierHandler = new TagModifierStatusEffectHandler();
            _hotHandler = new HealOverTimeStatusEffectHandler();
        }

        public static ActiveStatusEffectHandler GetHandler(EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.DamageOverTime:
                    // The only case that creates a fresh instance, so each call returns a distinct
                    // DamageOverTimeStatusEffectHandler.
                    return new DamageOverTimeStatusEffectHandler();
                case EStatusEffectType.HealOverTime:
                    return _hotHandler;
                case EStatusEffectType.Taunt:
                case EStatusEffectType.Hidden:
                case EStatusEffectType.SureCounter:
                case EStatusEffectType.SureCritical:
                case EStatusEffectType.SureDodge:
                case EStatusEffectType.Stun:
                case EStatusEffectType.DenyCounter:
                case EStatusEffectType.DenyCritical:
                case EStatusEffectType.DenyDodge:
                case EStatusEffectType.Silence:
                    // These ten types share a handler that only reports add and end outcomes.
                    return _tagModifierHandler;
                case EStatusEffectType.AttackUp:
                case EStatusEffectType.DefenseUp:
                case EStatusEffectType.SpeedUp:
                case EStatusEffectType.CounterChanceUp:
                case EStatusEffectType.CriticalChanceUp:
                case EStatusEffectType.DodgeChanceUp:
                case EStatusEffectType.AttackDown:
                case EStatusEffectType.DefenseDown:
                case EStatusEffectType.SpeedDown:
                case EStatusEffectType.CounterChanceDown:
                case EStatusEffectType.CriticalChanceDown:
                case EStatusEffectType.DodgeChanceDown:
                    // These twelve types match the cases StatChangeStatusEffectHandler supports,
                    // so routing them here avoids its exceptions.
                    return _statChangeHandler;
                default:
                    // Types with no handler, such as a newly added enum value, fail here rather
                    // than receiving a default handler.
                    throw new System.ArgumentOutOfRangeException(nameof(statusEffectType), statusEffectType, null);
            }
        }
    }
}
