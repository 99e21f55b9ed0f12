/*
 * Strips a limited number of matching status effects from each hit target, picked at random. Hit
 * first gathers the target's active status effects whose type is in RemovableEffects, then draws
 * up to RemoveCount of them. Each draw may be resisted. Otherwise the effect is removed, its tags
 * are taken off, and a RemoveTagOutcome and a RemoveStatusOutcome are recorded.
 */
using System.Collections.Generic;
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
    public class RemoveStatusEffectHandler : PerTargetEffectHandler<RemoveStatusEffect>
    {
        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<RemoveStatusEffect> payload)
        {
            RemoveStatusEffect effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;
            
            // Candidates are gathered before anything is removed, so target.ActiveEffects is not
            // changed while it is being scanned.
            using (PooledList<ActiveStatusEffect> positiveStatusEffects = PooledList<ActiveStatusEffect>.Get())
            {
                PrankCharacterActiveEffects activeEffects = target.ActiveEffects;
                
                for (int i = 0; i < activeEffects.Count; i++)
                {
                    if (activeEffects[i] is not ActiveStatusEffect activeStatusEffect)
                    {
                        continue;
                    }
                    
                    if (effect.RemovableEffects.Contains(activeStatusEffect.Effect.StatusEffectType))
                    {
                        positiveStatusEffects.Add(activeStatusEffect);
                    }
                }
                            
                IPrankResistanceValidator resistanceValidator = triggerContext.PrankModel.ResistanceValidator;
                IPrankRandomNumberGenerator rng = triggerContext.PrankModel.RandomNumberGenerator;
            
                // Stops after RemoveCount draws or when the candidates run out; an empty candidate
                // list or a RemoveCount of 0 removes nothing.
                for (int i = 0; i < effect.RemoveCount && positiveStatusEffects.Count > 0; i++)
                {
                    int randomIndex = rng.GetRandomInt(0, positiveStatusEffects.Count);
                    ActiveStatusEffect positiveStatusEffect = positiveStatusEffects[randomIndex];
                    
                    // Dropped from the candidates right away so the same effect cannot be drawn
                    // twice, even when its removal below is resisted.
                    positiveStatusEffects.RemoveAt(randomIndex);

                    // Despite the list's name it can hold any removable type; a type outside
                    // PositiveStatusEffects is checked against the negative-removal resistance
                    // instead.
                    EPrankEffectResist statusEffectResistanceType = EStatusEffectSetExtensionMethods.Contains(EStatusEffectSet.PositiveStatusEffects,
                        positiveStatusEffect.Effect.StatusEffectType)
                        ? EPrankEffectResist.RemovePositiveStatusEffect
                        : EPrankEffectResist.RemoveNegativeStatusEffect;
                
                    // A resisted draw still uses up one of RemoveCount; e.g. RemoveCount 2 with
                    // three candidates and the first draw resisted removes only one effect.
                    if (resistanceValidator.HasResisted(target, statusEffectResistanceType))
                    {
                        ResistPrankEffectOutcome resistOutcome = new ResistPrankEffectOutcome(statusEffectResistanceType,
                            effect, perpetrator, target);
                        
                        triggerContext.NewOutcomes.Add(resistOutcome);
                        
                        continue;
                    }
                
                    activeEffects.Remove(triggerContext, positiveStatusEffect);
                    target.Tags.RemoveTag(positiveStatusEffect.Effect.AppliedTags);

                    // For each effect actually removed, the tag removal is recorded before the
                    // status removal.
                    RemoveTagOutcome removeTagOutcome = new RemoveTagOutcome(positiveStatusEffect.Effect, perpetrator, target);
                    triggerContext.NewOutcomes.Add(removeTagOutcome);
                        
                    RemoveStatusOutcome removeStatusOutcome = new RemoveStatusOutcome(positiveStatusEffect.Effect, perpetrator, target);
                    triggerContext.NewOutcomes.Add(removeStatusOutcome);
                }
            }
        }
    }
}
