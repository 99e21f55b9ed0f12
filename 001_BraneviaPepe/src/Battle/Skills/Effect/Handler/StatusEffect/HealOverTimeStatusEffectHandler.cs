/*
 * Heals at each turn start for a heal-over-time status. OnApply and OnRemove only record the start
 * and end outcomes. OnTurnStart heals a global fraction of the target's base health and records a
 * HealOverTimeOutcome.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect
{
    public class HealOverTimeStatusEffectHandler : ActiveStatusEffectHandler
    {
        public override void OnApply(PrankContext context, ActiveStatusEffect activeEffect, EActiveEffectEvent sourceEvent)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;
            
            StatusEffectAddOutcome addOutcome = new StatusEffectAddOutcome(effect, activeEffect.RemainingTicks, 
                perpetrator, target, sourceEvent);
            context.NewOutcomes.Add(addOutcome);
        }

        public override void OnRemove(PrankContext context, ActiveStatusEffect activeEffect)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;
            
            StatusEffectEndedOutcome endedOutcome = new StatusEffectEndedOutcome(effect, perpetrator, target);
            context.NewOutcomes.Add(endedOutcome);
        }
        
        /// <summary>
        /// Unlike the damage-over-time handler, this one keeps no state between calls, so each turn
        /// reads current values.
        /// </summary>
        public override void OnTurnStart(PrankContext context, ActiveStatusEffect activeEffect)
        {
            base.OnTurnStart(context, activeEffect);

            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;
            
            IGlobalPrankDataProvider globalDataProvider = context.PrankModel.GlobalDataProvider;
            float healPercent = globalDataProvider[EGlobalPrankVariable.StatusEffectHealOverTimePower];
            // Clamped at zero so a negative global value never turns the heal into damage; the
            // clamped value is also what the outcome reports.
            healPercent = BattleMath.Max(0, healPercent);
                
            // Scales the target's BaseValue, not its current health; e.g. a base of 1000 with 0.05
            // heals 50 at each turn start.
            int heal = BattleMath.RoundToInt(target.Stats.Health.BaseValue * healPercent);

            // Captured before Heal so the outcome holds the health as it was before this tick.
            int oldHealth = target.Stats.Health.CurrentValue;
            float oldHealthPercent = target.Stats.Health.CurrentPercent;
                
            // No knockout check is made here before healing.
            target.Heal(heal);
            
            // healPercent is passed along with the rounded heal, so the outcome carries both the
            // rate and the amount.
            HealOverTimeOutcome healOutcome = new HealOverTimeOutcome(oldHealth, oldHealthPercent, effect,
                perpetrator, target, healPercent, heal);

            context.NewOutcomes.Add(healOutcome);
        }
    }
}
