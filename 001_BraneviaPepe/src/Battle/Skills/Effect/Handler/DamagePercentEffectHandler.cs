/*
 * Resolves one DamagePercentEffect hit: the damage is a fraction of the target's base health
 * instead of being derived from attack and defense. The order is the same as for flat damage:
 * dodge roll, then on-damage passive triggers, then the hit, then a Damage-event tick on the
 * perpetrator's active effects. The hit applies variance, rounds the damage, tags a knockout and
 * heals the perpetrator by lifesteal. It does no defense, crit or resistance checks.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class DamagePercentEffectHandler : PerTargetEffectHandler<DamagePercentEffect>
	{
		private static readonly string[] _koTags =
		{
			"is_dead"
		};

		public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<DamagePercentEffect> payload)
		{
			// A dodge only records a DodgeOutcome, and neither the passives nor the hit run.
			bool isDodged = triggerContext.PrankModel.DodgeValidator.WasDodged(payload.Effect, payload.Perpetrator, payload.Target);
			if (isDodged)
			{
				HandleDodge(triggerContext, payload);
			}
			else
			{
				HandleOnDamageActivationPassives(triggerContext, payload);
				HandleHit(triggerContext, payload);
			}

			// The perpetrator's tick runs whether or not the hit was dodged.
			payload.Perpetrator.ActiveEffects.HandleTick(triggerContext, EDurationTickEvent.Damage);
		}
		
		private static void HandleDodge(PrankContext context, EffectHandlerPayload<DamagePercentEffect> payload)
		{
			context.NewOutcomes.Add(new DodgeOutcome(payload.Effect, payload.Perpetrator, payload.Target));
		}

		private static void HandleOnDamageActivationPassives(PrankSkillContext skillContext, EffectHandlerPayload<DamagePercentEffect> payload)
		{
			PrankCharacter prevTarget = skillContext.PrankModel.SelectedTarget;
			skillContext.PrankModel.SelectedTarget = payload.Target;
			skillContext.PrankModel.TargetValidator.SavePreviousTargetList();

			List<PrankPassiveSkill> passiveSkills = payload.Perpetrator.PassiveSkills;

			for (int i = 0; i < passiveSkills.Count; i++)
			{
				if (passiveSkills[i] is IToggleSkill)
				    continue;

				for (int j = 0; j < passiveSkills[i].Triggers.Count; j++)
				{
					ITrigger trigger = passiveSkills[i].Triggers[j];
					skillContext.PrankModel.TriggerHandler.RunTrigger(trigger, EActivationMoment.OnDamageActivation, skillContext, payload.Perpetrator);
				}
			}

			skillContext.PrankModel.TargetValidator.RestorePreviousTargetList();
			skillContext.PrankModel.SelectedTarget = prevTarget;
		}
		
		private static void HandleHit(PrankContext context, EffectHandlerPayload<DamagePercentEffect> payload)
		{
			DamagePercentEffect effect = payload.Effect;
			PrankCharacter perpetrator = payload.Perpetrator;
			PrankCharacter target = payload.Target;
			
			IPrankRandomNumberGenerator randomNumberGenerator = context.PrankModel.RandomNumberGenerator;

			float randomVarianceAddition = randomNumberGenerator.GetRandomFloat(-effect.Variance, effect.Variance);
			float varianceMultiplier = 1f + randomVarianceAddition;
			float damageMultiplierWithVariance = effect.Power * varianceMultiplier;

			// The damage uses Health.BaseValue, not current health. For example, Power 0.1 on 1000
			// base health with zero variance deals 100. Negative results are floored to 0.
			float damageValue = BattleMath.Max(0, target.Stats.Health.BaseValue * damageMultiplierWithVariance);
			int intDamage = BattleMath.RoundToInt(damageValue);
			
			// Current health and percent are captured before Damage so the outcome shows the state
			// before the hit.
			int knownMaxHealthBeforeDamage = target.Stats.Health.CurrentValue;
			float knownMaxHealthBeforeDamagePercent = target.Stats.Health.CurrentPercent;
			
			target.Damage(intDamage);

			// This outcome receives the varied multiplier rather than a pre-defense damage value.
			var damageOutcome = new DamageOutcome(intDamage, knownMaxHealthBeforeDamage, knownMaxHealthBeforeDamagePercent, damageMultiplierWithVariance,
			                                      effect, perpetrator, target);
			context.NewOutcomes.Add(damageOutcome);

			// The KO tag and outcomes are added only if the target had health before this hit.
			if (knownMaxHealthBeforeDamage > 0 && target.IsKnockedOut)
			{
				target.Tags.AddTag(_koTags);
				
				var tagOutcome = new ReceiveTagOutcome(_koTags, effect, perpetrator, target);
				context.NewOutcomes.Add(new KnockoutOutcome(effect, perpetrator, target));
				context.NewOutcomes.Add(tagOutcome);
			}

			float lifestealPercent = perpetrator.Stats.LifestealPercent.CurrentValue;
			// No lifesteal stat means no heal.
			if (lifestealPercent <= 0.0f)
				return;

			// The heal is the rounded fraction of the dealt integer damage; for example, 0.25 of
			// 10 gives round(2.5). A result of 0 or less adds no heal and no outcome.
			int healFromLifesteal = BattleMath.RoundToInt(lifestealPercent * intDamage);
			if (healFromLifesteal <= 0) 
				return;

			int healthBeforeHeal = perpetrator.Stats.Health.CurrentValue;
			float perHealthBeforeHeal = perpetrator.Stats.Health.CurrentPercent;
			perpetrator.Heal(healFromLifesteal);
			context.NewOutcomes.Add(new HealOutcome(healFromLifesteal, healthBeforeHeal, perHealthBeforeHeal,
			                                        effect, perpetrator, perpetrator));
		}
	}
}
