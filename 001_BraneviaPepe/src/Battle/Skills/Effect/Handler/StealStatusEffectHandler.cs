/*
 * Moves up to StealCount status effects from a target to the perpetrator at random. It first
 * collects the target's active status effects whose type is listed as stealable. It then draws
 * candidates one at a time, and each draw is removed from the pool whether it succeeds or not. A
 * draw the target resists only records a resist outcome. A successful draw removes the effect and
 * its tags from the target, gives a new active effect built from it to the perpetrator, and
 * records remove-tag, steal and receive-tag outcomes in that order.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class StealStatusEffectHandler : PerTargetEffectHandler<StealStatusEffect>
    {
        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<StealStatusEffect> payload)
        {
            StealStatusEffect effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;

            // The candidate list comes from a pool and is returned when the using block ends, so
            // it must not be kept past this method.
            using (PooledList<ActiveStatusEffect> stealAbleEffects = PooledList<ActiveStatusEffect>.Get())
            {
                // Get the steal able effects
                PrankCharacterActiveEffects targetEffects = target.ActiveEffects;
                for (int index = 0; index < targetEffects.Count; index++)
                {
                    // Entries that are not ActiveStatusEffect, such as other kinds of active
                    // effects, are skipped.
                    ActiveStatusEffect activeStatusEffect = targetEffects[index] as ActiveStatusEffect;
                    if (activeStatusEffect == null) { continue; }
                    if (effect.StealableEffects.Contains(activeStatusEffect.Effect.StatusEffectType))
                    {
                        stealAbleEffects.Add(activeStatusEffect);
                    }
                }

                // Steal
                IPrankResistanceValidator resistanceValidator = triggerContext.PrankModel.ResistanceValidator;
                IPrankRandomNumberGenerator rng = triggerContext.PrankModel.RandomNumberGenerator;
                // The loop stops after StealCount draws or when no candidates remain. For example,
                // with StealCount 3 and two candidates, at most two draws happen. A StealCount of
                // zero or less steals nothing.
                for (int index = 0; index < effect.StealCount && stealAbleEffects.Count > 0; index++)
                {
                    // Find the effect to steal
                    int stealIndex = rng.GetRandomInt(0, stealAbleEffects.Count);
                    ActiveStatusEffect stealTarget = stealAbleEffects[stealIndex];
                    // Removing the pick before the resist check means a resisted effect cannot be
                    // drawn again in the same hit.
                    stealAbleEffects.RemoveAt(stealIndex);

                    // Check if the target resists stealing
                    if (resistanceValidator.HasResisted(payload.Target, EPrankEffectResist.StealStatusEffect))
                    {
                        // Register the resist outcome
                        ResistPrankEffectOutcome resistOutcome = new ResistPrankEffectOutcome(EPrankEffectResist.StealStatusEffect, effect, perpetrator, target);
                        triggerContext.NewOutcomes.Add(resistOutcome);
                    }
                    else
                    {
                        // Remove the steal target from the target
                        targetEffects.Remove(triggerContext, stealTarget);
                        target.Tags.RemoveTag(stealTarget.Effect.AppliedTags);

                        // Register the outcomes
                        RemoveTagOutcome removeTagOutcome = new RemoveTagOutcome(stealTarget.Effect, perpetrator, target);
                        triggerContext.NewOutcomes.Add(removeTagOutcome);

                        StealStatusOutcome stealOutcome = new StealStatusOutcome(stealTarget.Effect, perpetrator, target);
                        triggerContext.NewOutcomes.Add(stealOutcome);

                        // Give the steal effect to the perpetrator
                        ActiveStatusEffect activeStatusEffect = new ActiveStatusEffect(stealTarget, triggerContext, perpetrator, perpetrator);
                        perpetrator.ActiveEffects.Add(triggerContext, activeStatusEffect);
                        // Tags are added from the new active effect's unit, matching the tags
                        // removed from the target above.
                        perpetrator.Tags.AddTag(activeStatusEffect.Effect.AppliedTags);

                        ReceiveTagOutcome receiveTagOutcome = new ReceiveTagOutcome(activeStatusEffect.Effect, perpetrator, perpetrator);
                        triggerContext.NewOutcomes.Add(receiveTagOutcome);
                    }
                }
            }
        }
    }
}
