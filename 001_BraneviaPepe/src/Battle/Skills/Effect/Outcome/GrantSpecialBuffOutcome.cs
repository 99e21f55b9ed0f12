/*
 * Records that a special buff skill was granted to a target. The base is typed to the grant
 * effect, and the skill id falls back to an empty string when the effect is null.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class GrantSpecialBuffOutcome : BaseEffectOutcome<GrantSpecialBuffEffect>
	{
		public string SkillId { get; private set; }

		public GrantSpecialBuffOutcome(GrantSpecialBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
			SkillId = (effect == null) ? string.Empty : effect.SkillId;
		}

		public override string ToString()
		{
			return string.Format("Grant special buff: Perp: {0} - Target: {1} - Skill: {2}", Perpetrator.UniqueId,
				Target.UniqueId, SkillId);
		}
	}
}
