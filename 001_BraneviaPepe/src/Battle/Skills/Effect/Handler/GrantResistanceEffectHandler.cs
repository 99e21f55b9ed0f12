/*
 * Grants temporary resistances as an active effect. Hit rolls a duration and attaches an
 * ActiveEffect to the target, with this handler as its callback. OnApply adds Power as a flat
 * bonus to each listed status-effect and prank-effect resistance, and OnRemove subtracts it again.
 * Every change emits an outcome carrying the signed amount.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class GrantResistanceEffectHandler : PerTargetEffectHandler<GrantResistanceEffect>, IActiveEffectHandler<ActiveEffect<GrantResistanceEffect>>
	{
		public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<GrantResistanceEffect> payload)
		{
			GrantResistanceEffect effect = payload.Effect;
			PrankCharacter perpetrator = payload.Perpetrator;
			PrankCharacter target = payload.Target;
			
			var intervalValidator = triggerContext.PrankModel.IntervalValidator;
			// The duration comes from a random value in the effect's tick interval, so repeated
			// grants can last different times.
			int duration = intervalValidator.GetRandomValueInInterval(effect.Duration.Ticks);
			ActiveEffect<GrantResistanceEffect> activeCounterAttackEffect = 
				new ActiveEffect<GrantResistanceEffect>(this, triggerContext, effect, duration, perpetrator, target);
			target.ActiveEffects.Add(triggerContext, activeCounterAttackEffect);
		}

		public void OnApply(PrankContext context, ActiveEffect<GrantResistanceEffect> activeEffect)
		{
			GrantResistanceEffect effect = activeEffect.Effect;
			PrankCharacter perpetrator = activeEffect.Perpetrator;
			PrankCharacter target = activeEffect.Target;
			ChangeResistances(context, effect, perpetrator, target, false);
		}
		
		public void OnRemove(PrankContext context, ActiveEffect<GrantResistanceEffect> activeEffect)
		{
			GrantResistanceEffect effect = activeEffect.Effect;
			PrankCharacter perpetrator = activeEffect.Perpetrator;
			PrankCharacter target = activeEffect.Target;
			ChangeResistances(context, effect, perpetrator, target, true);
		}

		private static void ChangeResistances(PrankContext context, GrantResistanceEffect effect, 
		                                      PrankCharacter perpetrator, PrankCharacter target, bool isRemoving)
		{
			// The same Power is added on apply and subtracted on remove; for example, +15 on apply
			// and -15 on remove leaves the resistance where it started. The removal outcomes
			// report the negative amount.
			float flatResistanceBonus = isRemoving ? -effect.Power : effect.Power;
			for (int i = 0; i < effect.StatusEffectResistances.Length; i++)
			{
				var statusEffectType = effect.StatusEffectResistances[i];
				target.Resistances[statusEffectType].AddFlatBonus(flatResistanceBonus);

				var outcome = new GrantStatusEffectResistanceOutcome(effect.StatusEffectResistances[i], flatResistanceBonus, 
				                                                     effect, perpetrator, target);
				context.NewOutcomes.Add(outcome);
			}
			
			for (int i = 0; i < effect.PrankEffectResistances.Length; i++)
			{
				var prankEffectResist = effect.PrankEffectResistances[i];
				target.Resistances[prankEffectResist].AddFlatBonus(flatResistanceBonus);

				var outcome = new GrantPrankEffectResistanceOutcome(effect.PrankEffectResistances[i], flatResistanceBonus, 
				                                                    effect, perpetrator, target);
				context.NewOutcomes.Add(outcome);
			}
		}
	}
}
