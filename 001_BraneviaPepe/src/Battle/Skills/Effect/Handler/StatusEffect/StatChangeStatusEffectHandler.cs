/*
 * Adds a stat modifier to a character when a stat-changing status effect starts, takes it off
 * again when the effect ends, and records an outcome for each event. OnApply and OnRemove look up
 * the same amount from the global data provider for the effect's type, and OnRemove passes its
 * negation. The two calls therefore cancel only if the provider returns the same value both times.
 * GetStat chooses which character stat is changed, and ApplyStatBonus decides whether the amount
 * is a total multiplier bonus or a flat bonus. Types outside the twelve up/down cases throw
 * ArgumentOutOfRangeException.
 */
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Model.Stat;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect
{
    public class StatChangeStatusEffectHandler : ActiveStatusEffectHandler
    {
        /// <summary>
        /// Applies the bonus to the effect's target, then queues an add outcome. The outcome
        /// captures RemainingTicks as it is when the effect is applied.
        /// </summary>
        public override void OnApply(PrankContext context, ActiveStatusEffect activeEffect, EActiveEffectEvent sourceEvent)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            // Apply the stat bonus
            float statChangeAmount = GetStatChangeAmount(context.PrankModel.GlobalDataProvider, effect.StatusEffectType);
            // The looked-up value is added exactly as stored, with no sign change here. With a
            // configured AttackUp bonus of 0.2, the attack stat's total multiplier bonus rises by
            // 0.2. A Down type adds its configured penalty value unchanged.
            ApplyStatBonus(target, effect.StatusEffectType, statChangeAmount);

            // Register the applying outcome
            StatusEffectAddOutcome outcome = new StatusEffectAddOutcome(effect, activeEffect.RemainingTicks, perpetrator, target, sourceEvent);
            context.NewOutcomes.Add(outcome);
        }

        /// <summary>
        /// Reverses OnApply by repeating the lookup rather than reading a stored amount, then
        /// queues an ended outcome.
        /// </summary>
        public override void OnRemove(PrankContext context, ActiveStatusEffect activeEffect)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            // Remove the stat bonus
            float statChangeAmount = GetStatChangeAmount(context.PrankModel.GlobalDataProvider, effect.StatusEffectType);
            // The same amount is passed negated, so +0.2 on apply becomes -0.2 here. If the global
            // value changed between the two calls, a residual bonus is left on the stat.
            ApplyStatBonus(target, effect.StatusEffectType, -statChangeAmount);

            // Register the removal outcome
            StatusEffectEndedOutcome outcome = new StatusEffectEndedOutcome(effect, perpetrator, target);
            context.NewOutcomes.Add(outcome);
        }

        /// <summary>
        /// GetStat runs before the switch and throws for unsupported types, so any type that
        /// reaches the switch matches one of its two groups.
        /// </summary>
        private static void ApplyStatBonus(PrankCharacter target, EStatusEffectType statusEffectType, float bonus)
        {
            IApplyStatBonus stat = GetStat(target, statusEffectType);
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp:
                case EStatusEffectType.DefenseUp:
                case EStatusEffectType.SpeedUp:
                case EStatusEffectType.AttackDown:
                case EStatusEffectType.DefenseDown:
                case EStatusEffectType.SpeedDown:
                    // Attack, defense and speed changes scale the stat through its total
                    // multiplier bonus rather than adding a flat amount.
                    stat.AddTotalMultiplierBonus(bonus);
                    break;
                case EStatusEffectType.CounterChanceUp:
                case EStatusEffectType.CriticalChanceUp:
                case EStatusEffectType.DodgeChanceUp:
                case EStatusEffectType.CounterChanceDown:
                case EStatusEffectType.CriticalChanceDown:
                case EStatusEffectType.DodgeChanceDown:
                    // Counter, critical and dodge chance changes add directly to the stat's value
                    // as a flat bonus.
                    stat.AddFlatBonus(bonus);
                    break;
            }
        }

        /// <summary>
        /// Each Up/Down pair maps to the same character stat, so a buff and a debuff of one kind
        /// act on the same IApplyStatBonus.
        /// </summary>
        private static IApplyStatBonus GetStat(PrankCharacter prankCharacter, EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp:
                case EStatusEffectType.AttackDown:
                    return prankCharacter.GetApplyStatBonus(ECharacterStat.Attack);
                case EStatusEffectType.DefenseUp:
                case EStatusEffectType.DefenseDown:
                    return prankCharacter.GetApplyStatBonus(ECharacterStat.Defense);
                case EStatusEffectType.SpeedUp:
                case EStatusEffectType.SpeedDown:
                    return prankCharacter.GetApplyStatBonus(ECharacterStat.Speed);
                case EStatusEffectType.CriticalChanceUp:
                case EStatusEffectType.CriticalChanceDown:
                    return prankCharacter.GetApplyStatBonus(ECharacterStat.CriticalChance);
                case EStatusEffectType.DodgeChanceUp:
                case EStatusEffectType.DodgeChanceDown:
                    return prankCharacter.GetApplyStatBonus(ECharacterStat.DodgeChance);
                case EStatusEffectType.CounterChanceUp:
                case EStatusEffectType.CounterChanceDown:
                    return prankCharacter.GetApplyStatBonus(ECharacterStat.CounterChance);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(statusEffectType), statusEffectType, "[ChangeStatStatusEffectApplicator::GetStatBonus] Invalid status effect type");
            }
        }

        /// <summary>
        /// Each of the twelve types reads its own global variable, so the size of a buff and the
        /// size of its matching debuff are configured separately.
        /// </summary>
        private static float GetStatChangeAmount(IGlobalPrankDataProvider globalDataProvider, EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectAttackUpBonus];
                case EStatusEffectType.AttackDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectAttackDownPenalty];
                case EStatusEffectType.DefenseUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDefenseUpBonus];
                case EStatusEffectType.DefenseDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDefenseDownPenalty];
                case EStatusEffectType.SpeedUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectSpeedUpBonus];
                case EStatusEffectType.SpeedDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectSpeedDownPenalty];

                case EStatusEffectType.CriticalChanceUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCriticalChanceUpBonus];
                case EStatusEffectType.CriticalChanceDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCriticalChanceDownPenalty];
                case EStatusEffectType.DodgeChanceUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDodgeChanceUpBonus];
                case EStatusEffectType.DodgeChanceDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectDodgeChanceDownPenalty];
                case EStatusEffectType.CounterChanceUp:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCounterChanceUpBonus];
                case EStatusEffectType.CounterChanceDown:
                    return globalDataProvider[EGlobalPrankVariable.StatusEffectCounterChanceDownPenalty];

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(statusEffectType), statusEffectType, "[ChangeStatStatusEffectApplicator::GetStatBonus] Invalid status effect type");
            }
        }
    }
}
