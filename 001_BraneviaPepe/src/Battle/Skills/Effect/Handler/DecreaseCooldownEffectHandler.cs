/*
 * Lowers active-skill cooldowns on the target. With no SkillId, one random skill is reduced; with
 * a SkillId, every skill whose name matches it (ignoring case) is reduced. In both paths only
 * skills with a current cooldown above 1 are eligible, and each reduction records a
 * DecreaseCooldownOutcome.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using System;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class DecreaseCooldownEffectHandler : PerTargetEffectHandler<DecreaseCooldownEffect>
	{
		public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<DecreaseCooldownEffect> payload)
		{
			if (string.IsNullOrEmpty(payload.Effect.SkillId))
			{
				DecreaseRandomSkillOnCooldown(triggerContext, payload);
			}
			else
			{
				DecreaseSpecificSkillCooldown(triggerContext, payload);
			}
		}
		
		private static void DecreaseRandomSkillOnCooldown(PrankContext context, EffectHandlerPayload<DecreaseCooldownEffect> payload)
		{
			DecreaseCooldownEffect effect = payload.Effect;
			PrankCharacter perpetrator = payload.Perpetrator;
			PrankCharacter target = payload.Target;

			using (PooledList<PrankActiveSkill> list = PooledList<PrankActiveSkill>.Get())
			{
				for (int i = 0; i < target.ActiveSkills.Count; i++)
				{
					// Skills at cooldown 1 or lower are never candidates.
					if (target.ActiveSkills[i].CurrentCooldown > 1)
						list.Add(target.ActiveSkills[i]);
				}

				// With no eligible skill, nothing changes and no outcome is added.
				if (list.Count == 0)
					return;

				IPrankRandomNumberGenerator randomNumberGenerator = context.PrankModel.RandomNumberGenerator;
				
				// One index picks a single skill for both the reduction and the outcome's name.
				int randomInt = randomNumberGenerator.GetRandomInt(0, list.Count);
				list[randomInt].ReduceCooldown(effect.Reduction);

				DecreaseCooldownOutcome outcome = new DecreaseCooldownOutcome(list[randomInt].Name, effect, perpetrator, target);
				context.NewOutcomes.Add(outcome);
			}
		}

		private static void DecreaseSpecificSkillCooldown(PrankContext context, EffectHandlerPayload<DecreaseCooldownEffect> payload)
		{
			var effect = payload.Effect;
			PrankCharacter perpetrator = payload.Perpetrator;
			PrankCharacter target = payload.Target;

			for (int i = 0; i < target.ActiveSkills.Count; i++)
			{
				PrankActiveSkill skill = target.ActiveSkills[i];

				if (skill.CurrentCooldown <= 1)
					continue;
				
				// The loop doesn't stop at the first match, so every eligible skill with a
				// matching name is reduced.
				if (!string.Equals(effect.SkillId, skill.Name, StringComparison.OrdinalIgnoreCase))
					continue;

				skill.ReduceCooldown(effect.Reduction);
				
				DecreaseCooldownOutcome outcome = new DecreaseCooldownOutcome(skill.Name, effect, perpetrator, target);
				context.NewOutcomes.Add(outcome);
			}
		}
	}
}
