/*
 * Applies status effects to one target on behalf of an ApplyStatusEffect. In random mode it rolls
 * a count from the effect's Amount interval and draws that many types at random. Otherwise it
 * applies each listed type its own rolled number of times. Each application first checks the
 * target's resistance and records a resist outcome. If not resisted, it builds an active status
 * effect with a rolled duration, adds it and its tags to the target, and records a tag outcome.
 */
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class ApplyStatusEffectHandler : PerTargetEffectHandler<ApplyStatusEffect>
    {
        public ApplyStatusEffectHandler()
            : base()
        {
        }
        
        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<ApplyStatusEffect> payload)
        {
            if (payload.Effect.Randomize)
            {
                ApplyRandomStatusEffects(triggerContext, payload);
            }
            else
            {
                ApplyAllStatusEffects(triggerContext, payload);
            }
        }

        private static void ApplyRandomStatusEffects(PrankTriggerContext triggerContext, EffectHandlerPayload<ApplyStatusEffect> payload)
        {
            ApplyStatusEffect effect = payload.Effect;

            // With no types listed there is nothing to draw from, so the method returns before
            // rolling a count or calling GetRandomInt with an empty range.
            if (effect.StatusEffectTypes.Length <= 0)
            {
                return;
            }
            
            IPrankIntervalValidator intervalValidator = triggerContext.PrankModel.IntervalValidator;
            IPrankRandomNumberGenerator rng = triggerContext.PrankModel.RandomNumberGenerator;
            
            int effectCount = intervalValidator.GetRandomValueInInterval(payload.Effect.Amount);
            
            for (int i = 0; i < effectCount; i++)
            {
                // Draws are independent, so the same type can be picked more than once and applied
                // repeatedly.
                int typeIndex = rng.GetRandomInt(0, effect.StatusEffectTypes.Length);
                ApplyStatusEffect(triggerContext, effect.StatusEffectTypes[typeIndex], payload);
            }
        }

        private static void ApplyAllStatusEffects(PrankTriggerContext triggerContext, EffectHandlerPayload<ApplyStatusEffect> payload)
        {
            ApplyStatusEffect effect = payload.Effect;
            
            for (int i = 0; i < effect.StatusEffectTypes.Length; i++)
            {
                IPrankIntervalValidator intervalValidator = triggerContext.PrankModel.IntervalValidator;
                // The count is rolled again for each type; with Amount 1 to 3 and two types, one
                // type might be applied once and the other three times.
                int effectCount = intervalValidator.GetRandomValueInInterval(payload.Effect.Amount);
                
                for (int j = 0; j < effectCount; j++)
                {
                    ApplyStatusEffect(triggerContext, effect.StatusEffectTypes[i], payload);
                }
            }
        }

        private static void ApplyStatusEffect(PrankTriggerContext triggerContext, EStatusEffectType statusEffectType, EffectHandlerPayload<ApplyStatusEffect> payload)
        {
            ApplyStatusEffect effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;

            IPrankResistanceValidator resistanceValidator = triggerContext.PrankModel.ResistanceValidator;

            // Resistance is checked per application, so several applications of one type can mix
            // resists and successes.
            if (resistanceValidator.HasResisted(target, statusEffectType))
            {
                ResistStatusEffectOutcome effectOutcome = 
                    new ResistStatusEffectOutcome(statusEffectType, effect, perpetrator, target);

                triggerContext.NewOutcomes.Add(effectOutcome);
            }
            else
            {
                EffectDuration duration = effect.Duration;
                // Damage over time and heal over time always tick at turn start. They keep the
                // effect's tick interval but replace its tick event.
                if (statusEffectType == EStatusEffectType.DamageOverTime || statusEffectType == EStatusEffectType.HealOverTime)
                {
                    duration = new EffectDuration(EDurationTickEvent.TurnStart, duration.Ticks);
                }
                
                // The unit copies chance, target type and feedback step from the source effect,
                // and its AppliedTags are what get added to the target below.
                StatusEffectUnit statusEffect = new StatusEffectUnit(statusEffectType, duration, effect.Chance, effect.Target, effect.FeedbackStep);

                ActiveStatusEffectHandler handler = StatusEffectHandlerFactory.GetHandler(statusEffectType);
                
                IPrankIntervalValidator intervalValidator = triggerContext.PrankModel.IntervalValidator;
                // The duration is rolled once per application from the unit's tick interval, which
                // differs from the source effect's only in its tick event.
                int baseDurationTicks = intervalValidator.GetRandomValueInInterval(statusEffect.Duration.Ticks);
                
                ActiveStatusEffect activeEffect = new ActiveStatusEffect(handler, triggerContext, statusEffect, baseDurationTicks, perpetrator, target);

                // The active effect, the tags and the ReceiveTagOutcome are each added on every
                // successful application, so repeated applications add the tags again.
                target.ActiveEffects.Add(triggerContext, activeEffect);
                target.Tags.AddTag(statusEffect.AppliedTags);

                triggerContext.NewOutcomes.Add(new ReceiveTagOutcome(statusEffect, perpetrator, target));
            }
        }
    }
}
