/*
 * Supplies the skill id and the grant and removal outcomes for boss buffs, while the
 * BaseGrantSkillEffectHandler base class does the granting itself.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class GrantBossBuffEffectHandler : BaseGrantSkillEffectHandler<GrantBossBuffEffect>
	{
		protected override BaseEffectOutcome CreateApplicationOutcome(GrantBossBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
		{
			return new GrantBossBuffOutcome(effect, perpetrator, target);
		}

		/// <summary>
		/// This outcome is the removal counterpart to the grant outcome above.
		/// </summary>
		protected override BaseEffectOutcome CreateRemovalOutcome(GrantBossBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
		{
			return new RemoveBossBuffOutcome(effect, perpetrator, target);
		}

		/// <summary>
		/// The base class reads the skill to grant through this id.
		/// </summary>
		protected override string GetSkillId(GrantBossBuffEffect effect)
		{
			return effect.SkillId;
		}
	}
}
