/*
 * Resolves one DamageEffect hit against one target. A dodge roll comes first: a dodge only records
 * a DodgeOutcome, and a hit first runs the perpetrator's on-damage passive triggers and then
 * computes and applies damage. Damage scales current attack by Power and a random variance, then
 * by an attack-versus-defense multiplier, with optional defense ignore and crits that the target
 * may resist. Knockout tagging and lifesteal healing follow the damage. Either way, the
 * perpetrator's active effects are then ticked on the Damage event.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class DamageEffectHandler : PerTargetEffectHandler<DamageEffect>
	{
		/// <summary>
		/// Tag set given to a target when this hit knocks it out; it is also reported in the
		/// ReceiveTagOutcome.
		/// </summary>
		private static readonly string[] _koTags =
		{
			"is_dead"
		};
		
		public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<DamageEffect> payload)
		{
			// The dodge check uses the effect, the perpetrator and the target.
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

			// This tick runs after both dodges and hits, so damage-event durations on the
			// perpetrator count each attempt.
			payload.Perpetrator.ActiveEffects.HandleTick(triggerContext, EDurationTickEvent.Damage);
		}

		private static void HandleOnDamageActivationPassives(PrankSkillContext skillContext, EffectHandlerPayload<DamageEffect> payload)
		{
			// SelectedTarget is pointed at this hit's target while the passive triggers run, and
			// the validator's target list is saved. Both are restored afterwards so the rest of
			// the skill sees its original selection.
			PrankCharacter prevTarget = skillContext.PrankModel.SelectedTarget;
			skillContext.PrankModel.SelectedTarget = payload.Target;
			skillContext.PrankModel.TargetValidator.SavePreviousTargetList();

			List<PrankPassiveSkill> passiveSkills = payload.Perpetrator.PassiveSkills;

			for (int i = 0; i < passiveSkills.Count; i++)
			{
				// Toggle passives are skipped here.
				if (passiveSkills[i] is IToggleSkill)
				    continue;

				for (int j = 0; j < passiveSkills[i].Triggers.Count; j++)
				{
					ITrigger trigger = passiveSkills[i].Triggers[j];
					skillContext.PrankModel.TriggerHandler.RunTrigger(trigger, EActivationMoment.OnDamageActivation, skillContext, payload.Perpetrator);
				}
			}

			// The restore mirrors the setup in reverse order: target list first, then
			// SelectedTarget.
			skillContext.PrankModel.TargetValidator.RestorePreviousTargetList();
			skillContext.PrankModel.SelectedTarget = prevTarget;
		}
		
		private static void HandleDodge(PrankContext context, EffectHandlerPayload<DamageEffect> payload)
		{
			context.NewOutcomes.Add(new DodgeOutcome(payload.Effect, payload.Perpetrator, payload.Target));
		}
		
		private static void HandleHit(PrankContext context, EffectHandlerPayload<DamageEffect> payload)
		{
			DamageEffect effect = payload.Effect;
			PrankCharacter perpetrator = payload.Perpetrator;
			PrankCharacter target = payload.Target;

			IPrankResistanceValidator resistanceValidator = context.PrankModel.ResistanceValidator;
			IPrankRandomNumberGenerator randomNumberGenerator = context.PrankModel.RandomNumberGenerator;
			
			float defenseMultiplier = context.PrankModel.GlobalDataProvider[EGlobalPrankVariable.DefenseMultiplier];
			float criticalMultiplier = context.PrankModel.GlobalDataProvider[EGlobalPrankVariable.CriticalMultiplier];

			float baseAttack = perpetrator.Stats.Attack.BaseValue;
			float unbuffedAttack = perpetrator.Stats.Attack.CurrentValue;
			float defense = target.Stats.Defense.CurrentValue;
			float defenseIgnoreModifier = perpetrator.Stats.IgnoreDefense.CurrentValue;
			// The perpetrator's IgnoreDefense removes that fraction of the target's defense; for
			// example, 0.3 against 100 defense leaves 70.
			float currentDefense = (1f - defenseIgnoreModifier) * defense;

			// A target that resists IgnoreDefense is checked against its full defense, and the
			// resist is reported.
			if (resistanceValidator.HasResisted(target, EPrankEffectResist.IgnoreDefense))
			{
				currentDefense = defense;
				var outcome = new ResistPrankEffectOutcome(EPrankEffectResist.IgnoreDefense, effect, perpetrator, target);
				context.NewOutcomes.Add(outcome);
			}

			float damagePower = unbuffedAttack * effect.Power;
			// For example, with Variance 0.1 the roll falls between -0.1 and 0.1, so the damage is
			// scaled by about 0.9 to 1.1.
			float randomVarianceAddition = randomNumberGenerator.GetRandomFloat(-effect.Variance, effect.Variance);
			float varianceMultiplier = 1f + randomVarianceAddition;
			float baseDamageValue = damagePower * varianceMultiplier;

			// The attack's BaseValue goes into CalculateDamage as the attack side of the defense
			// comparison, while CurrentValue already scaled damagePower. The result is floored at
			// 0.
			float damage = CalculateDamage(baseDamageValue, baseAttack, currentDefense, defenseMultiplier);
			damage = BattleMath.Max(0, damage);

			bool isCritical = context.PrankModel.CriticalValidator.IsCritical(effect, perpetrator, target);
			// A resisted crit is cancelled even if the crit roll succeeded. The crit multiplier is
			// applied after the 0 floor.
			if (resistanceValidator.HasResisted(target, EPrankEffectResist.CriticalHit))
			{
				isCritical = false;
				var outcome = new ResistPrankEffectOutcome(EPrankEffectResist.CriticalHit, effect, perpetrator, target);
				context.NewOutcomes.Add(outcome);
			}
			
			if (isCritical)
			{
				damage *= criticalMultiplier;
			}

			// Damage is rounded once here, and the same integer is used for health, the outcome
			// and lifesteal.
			int intDamage = BattleMath.RoundToInt(damage);

			// The current health value and percent are captured before Damage so the outcome can
			// report the state before the hit.
			int knownMaxHealthBeforeDamage = target.Stats.Health.CurrentValue;
			float knownMaxHealthBeforeDamagePercent = target.Stats.Health.CurrentPercent;
			
			target.Damage(intDamage);

			var damageOutcome = new DamageOutcome(intDamage, isCritical, knownMaxHealthBeforeDamage, knownMaxHealthBeforeDamagePercent, baseDamageValue,
			                                      effect, perpetrator, target);
			context.NewOutcomes.Add(damageOutcome);

			// A knockout is reported only when the target had health above 0 before this hit, so
			// hitting a target already at 0 adds no second tag or KnockoutOutcome.
			if (knownMaxHealthBeforeDamage > 0 && target.IsKnockedOut)
			{
				target.Tags.AddTag(_koTags);
				
				var tagOutcome = new ReceiveTagOutcome(_koTags, effect, perpetrator, target);
				context.NewOutcomes.Add(new KnockoutOutcome(effect, perpetrator, target));
				context.NewOutcomes.Add(tagOutcome);
			}

			float lifestealPercent = perpetrator.Stats.LifestealPercent.CurrentValue;
			// Lifesteal is checked only after any knockout, so a lethal hit can still heal.
			if (lifestealPercent <= 0.0f)
				return;

			if (resistanceValidator.HasResisted(target, EPrankEffectResist.Lifesteal))
			{
				var outcome = new ResistPrankEffectOutcome(EPrankEffectResist.Lifesteal, effect, perpetrator, target);
				context.NewOutcomes.Add(outcome);
			}
			else
			{
				// For example, 0.2 lifesteal on 37 damage heals round(7.4) = 7. A result of 0 or
				// less skips the heal and its outcome.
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

		/// <summary>
		/// When attack is above defense, the multiplier is 1 - defense*(1 - m)/attack; otherwise it
		/// is (attack/defense)*m. For example, with m = 0.5: attack 100 against defense 50 gives
		/// 0.75, and attack 40 against defense 80 gives 0.25. Both branches give m when attack
		/// equals defense.
		/// </summary>
		private static float CalculateDamage(float baseAttackPower, float attackUnbuffed, float defense, float defenseMultiplier)
		{
			float damageMultiplier = attackUnbuffed > defense
				                         ? 1.0f - ((defense * (1f - defenseMultiplier)) / attackUnbuffed)
				                         : (attackUnbuffed / defense) * defenseMultiplier;

			return baseAttackPower * damageMultiplier;
		}
	}
}
