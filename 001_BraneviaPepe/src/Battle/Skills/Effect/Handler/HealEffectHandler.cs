/*
 * Heals each hit target by a stat-scaled amount. HealEffectPayload decides whose stat drives the
 * heal. Hit turns stat times power into a non-negative whole heal, applies it, and records a
 * HealOutcome that carries the health before the heal.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public readonly struct HealEffectPayload
    {
        public HealEffectPayload(HealEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            Effect = effect;
            Perpetrator = perpetrator;
            Target = target;
            
            // Only EHealEffectStatSource.Target reads the target's stats; every other value falls
            // back to the perpetrator's.
            StatSource = effect.StatSource == EHealEffectStatSource.Target ? target : perpetrator;
        }
            
        public HealEffect Effect            { get; }
        public PrankCharacter Perpetrator   { get; }
        public PrankCharacter Target        { get; }
        public PrankCharacter StatSource    { get; }
    }

    public class HealEffectHandler : PerTargetEffectHandler<HealEffect, HealEffectPayload>
    {
        public override void Hit(PrankTriggerContext triggerContext, HealEffectPayload payload)
        {
            PrankCharacter statSource = payload.StatSource;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;
            HealEffect effect = payload.Effect;
            
            // Clamped at zero so a negative stat or power never turns the heal into damage; e.g.
            // stat 200 with power 0.35 gives 70, and power -1 gives 0.
            float rawHeal = BattleMath.Max(0, statSource.GetStatValue(effect.Stat) * effect.Power);
            int heal = BattleMath.RoundToInt(rawHeal);
            // Read before Heal so the outcome can report the health as it was before this heal.
            int oldHealth = target.Stats.Health.CurrentValue;
            float oldHealthPercent = target.Stats.Health.CurrentPercent;
            
            target.Heal(heal);
            
            HealOutcome healOutcome = new HealOutcome(heal, oldHealth, oldHealthPercent,
                effect, perpetrator, target);
            
            triggerContext.NewOutcomes.Add(healOutcome);
        }

        public override HealEffectPayload GetPayload(HealEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new HealEffectPayload(effect, perpetrator, target); 
        }
    }
}
