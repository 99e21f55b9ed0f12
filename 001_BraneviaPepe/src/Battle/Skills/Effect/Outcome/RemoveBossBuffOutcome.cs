/*
 * Records that a boss buff skill was removed from a target. It can be built from either the
 * granting or the removing effect; both take that effect's skill id, or an empty string when the
 * effect is null.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class RemoveBossBuffOutcome : BaseEffectOutcome
	{
		public string SkillId { get; private set; }

		public RemoveBossBuffOutcome(GrantBossBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			SkillId = (effect == null) ? string.Empty : effect.SkillId;
		}

		public RemoveBossBuffOutcome(RemoveBossBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			SkillId = (effect == null) ? string.Empty : effect.SkillId;
		}

		public override string ToString()
		{
			return string.Format("Remove boss buff: Perp: {0} - Target: {1} - Skill: {2}",
					Perpetrator.UniqueId, Target.UniqueId, SkillId);
		}
	}
}
