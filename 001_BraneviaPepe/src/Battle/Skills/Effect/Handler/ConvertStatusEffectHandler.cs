/*
 * Converts some of the target's active status effects into their converted types. Hit first
 * gathers candidates whose type is both globally convertible and listed on the effect, then picks
 * up to ConvertCount of them at random, one at a time. Each pick is removed from the target,
 * rebuilt by GetConvertedEffect with the same remaining ticks, and put back through
 * ActiveEffects.Convert, with its applied tags swapped. Each conversion adds a ConvertTagOutcome,
 * and one ConvertStatusOutcome closes the hit.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using Branevia.Pepe.Battle.Skills.Enumeration;
using UnityEngine;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class ConvertStatusEffectHandler : PerTargetEffectHandler<ConvertStatusEffect>
	{
		public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<ConvertStatusEffect> payload)
		{
			ConvertStatusEffect effect = payload.Effect;
			PrankCharacter perpetrator = payload.Perpetrator;
			PrankCharacter target = payload.Target;

			// The candidate list comes from a pool and is returned when the using block ends, so
			// it must not be kept beyond this method.
			using (PooledList<ActiveStatusEffect> list = PooledList<ActiveStatusEffect>.Get())
			{
				PrankCharacterActiveEffects activeEffects = target.ActiveEffects;
				for (int i = 0; i < activeEffects.Count; i++)
				{
					var activeEffect = activeEffects[i] as ActiveStatusEffect;
					if (activeEffect == null)
						continue;

					// A status type must pass both filters: the global ConvertibleStatusEffects
					// set and this effect's own ConvertibleEffects list.
					if (!EStatusEffectSet.ConvertibleStatusEffects.Contains(activeEffect.Effect.StatusEffectType))
						continue;

					if (!effect.ConvertibleEffects.Contains(activeEffect.Effect.StatusEffectType))
						continue;

					list.Add(activeEffect);
				}

				IPrankRandomNumberGenerator randomNumberGenerator = triggerContext.PrankModel.RandomNumberGenerator;
				
				// The loop stops at whichever runs out first. For example, with 3 candidates and
				// ConvertCount 5 it ends after 3 conversions, and with no candidates it does not
				// run at all.
				for (int i = 0; i < effect.ConvertCount && list.Count > 0; i++)
				{
					int randomInt = randomNumberGenerator.GetRandomInt(0, list.Count);
					ActiveStatusEffect convertibleEffect = list[randomInt];

					StatusEffectUnit previousEffectUnit = convertibleEffect.Effect;
					
					// The pick is also dropped from the candidate list, so the same effect can't
					// be drawn twice in later iterations.
					target.ActiveEffects.Remove(triggerContext, convertibleEffect);
					list.RemoveAt(randomInt);

					// The replacement is built from the removed effect, which is why the old unit
					// was captured before removal.
					var convertedEffect = GetConvertedEffect(convertibleEffect, triggerContext, payload);
					StatusEffectUnit convertedEffectUnit = convertedEffect.Effect;
					
					target.ActiveEffects.Convert(triggerContext, convertedEffect);
					// The old unit's tags are removed before the new unit's tags are added, so
					// tags that both units share end up present.
					target.Tags.RemoveTag(previousEffectUnit.AppliedTags);
					target.Tags.AddTag(convertedEffectUnit.AppliedTags);
					
					var convertTagOutcome = new ConvertTagOutcome(previousEffectUnit, convertedEffectUnit, 
					                                              perpetrator, target);
					triggerContext.NewOutcomes.Add(convertTagOutcome);
				}

				// This summary outcome is added even when no effect was converted.
				var convertStatusOutcome = new ConvertStatusOutcome(effect, perpetrator, target);
				triggerContext.NewOutcomes.Add(convertStatusOutcome);
			}
		}

		private static ActiveStatusEffect GetConvertedEffect(ActiveStatusEffect previousActiveEffect,
		                                                     PrankTriggerContext context,
		                                                     EffectHandlerPayload<ConvertStatusEffect> payload)
		{
			ConvertStatusEffect effect = payload.Effect;
			PrankCharacter perpetrator = payload.Perpetrator;
			PrankCharacter target = payload.Target;

			StatusEffectUnit previousEffectUnit = previousActiveEffect.Effect;
			// GetConvertedType gives the paired type, and None means the type has no conversion,
			// in which case this method returns null.
			EStatusEffectType resultingType = previousEffectUnit.StatusEffectType.GetConvertedType();

			if (resultingType == EStatusEffectType.None)
				return null;
			
			// The new duration keeps the old tick event and remaining ticks, so the converted
			// effect expires on the same schedule; Chance, Target and FeedbackStep come from the
			// convert effect instead.
			var duration = new EffectDuration(previousActiveEffect.Effect.Duration.TickEvent, previousActiveEffect.RemainingTicks);
			var newEffect = new StatusEffectUnit(resultingType, duration, effect.Chance, effect.Target, effect.FeedbackStep);

			IActiveStatusEffectHandler<ActiveStatusEffect> handler = StatusEffectHandlerFactory.GetHandler(resultingType);

			var newActiveEffect = new ActiveStatusEffect(handler, context, newEffect, previousActiveEffect.RemainingTicks,
			                                              perpetrator, target);

			return newActiveEffect;
		}
	}
}
