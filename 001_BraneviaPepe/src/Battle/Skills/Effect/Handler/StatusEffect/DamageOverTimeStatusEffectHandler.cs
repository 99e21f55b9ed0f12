/*
 * Deals damage at each turn start for a damage-over-time status. OnApply snapshots the
 * perpetrator's stats and records a StatusEffectAddOutcome. OnTurnStart deals damage from that
 * snapshot, scaled by a global power, and handles any knockout it causes. OnRemove clears the
 * snapshot and records a StatusEffectEndedOutcome.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect
{
    public class DamageOverTimeStatusEffectHandler : ActiveStatusEffectHandler
    {
        /// <summary>
        /// Tags added to a target that this damage knocks out; the same tags are reported in that
        /// target's ReceiveTagOutcome.
        /// </summary>
        static readonly string[] _koTags = { "is_dead" }; 
        
        /// <summary>
        /// Held on the handler instance: set in OnApply, read in OnTurnStart and cleared in
        /// OnRemove. OnTurnStart therefore needs OnApply to have run first, and fails with a null
        /// reference after OnRemove.
        /// </summary>
        PrankCharacterStats _perpetratorStatsSnapshot;
        
        public override void OnApply(PrankContext context, ActiveStatusEffect activeEffect, EActiveEffectEvent sourceEvent)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            // Later damage reads Attack from this Clone result rather than from perpetrator.Stats.
            _perpetratorStatsSnapshot = perpetrator.Stats.Clone();
            
            StatusEffectAddOutcome addOutcome = new StatusEffectAddOutcome(effect, activeEffect.RemainingTicks, 
                perpetrator, target, sourceEvent);
            context.NewOutcomes.Add(addOutcome);
        }

        public override void OnRemove(PrankContext context, ActiveStatusEffect activeEffect)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;
            
            _perpetratorStatsSnapshot = null;
            
            StatusEffectEndedOutcome endedOutcome = new StatusEffectEndedOutcome(effect, perpetrator, target);
            context.NewOutcomes.Add(endedOutcome);
        }
        
        public override void OnTurnStart(PrankContext context, ActiveStatusEffect activeEffect)
        {
            base.OnTurnStart(context, activeEffect);

            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;
            
            IGlobalPrankDataProvider globalDataProvider = context.PrankModel.GlobalDataProvider; 
            float dotPower = globalDataProvider[EGlobalPrankVariable.StatusEffectDamageOverTimePower];
            dotPower = BattleMath.Max(0, dotPower);
            
            // E.g. a snapshot Attack of 150 with power 0.2 deals 30; a negative global power is
            // clamped to 0 first and gives 0 damage.
            int damage = BattleMath.RoundToInt(_perpetratorStatsSnapshot.Attack.CurrentValue * dotPower);
            
            // Captured before Damage so the knockout outcomes are added only when this tick takes
            // the target down, and not again for a target that was already knocked out.
            bool wasKnockedOut = target.IsKnockedOut;
            int oldHealth = target.Stats.Health.CurrentValue;
            float oldHealthPercent = target.Stats.Health.CurrentPercent;
            
            target.Damage(damage);
            
            DamageOverTimeOutcome dotOutcome = new DamageOverTimeOutcome(oldHealth, oldHealthPercent, 
                effect, perpetrator, target, damage);
            
            context.NewOutcomes.Add(dotOutcome);
            
            if (!wasKnockedOut && target.IsKnockedOut)
            {
                target.Tags.AddTag(_koTags);
                
                KnockoutOutcome knockoutOutcome = new KnockoutOutcome(effect, perpetrator, target);
                
                ReceiveTagOutcome koTagOutcome = new ReceiveTagOutcome(_koTags, effect, perpetrator, target);
                
                // Outcomes are added in this order: damage, then knockout, then the knockout tag.
                context.NewOutcomes.Add(knockoutOutcome);
                context.NewOutcomes.Add(koTagOutcome);
            }
        }
    }
}
