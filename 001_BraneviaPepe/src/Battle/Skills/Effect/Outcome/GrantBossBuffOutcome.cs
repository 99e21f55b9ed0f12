/*
 * Records that a boss buff skill was granted to a target. The skill id is taken from the effect,
 * and a null effect gives an empty id instead of throwing.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class GrantBossBuffOutcome : BaseEffectOutcome
	{
		public string SkillId { get; private set; }

		public GrantBossBuffOutcome(GrantBossBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
			SkillId = (effect == null) ? string.Empty : effect.SkillId;
		}

		public override string ToString()
		{
			return string.Format("Grant boss buff: Perp: {0} - Target: {1} - Skill: {2}", Perpetrator.UniqueId,
					Target.UniqueId, SkillId);
		}
	}
}
