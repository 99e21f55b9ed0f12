/*
 * Records that a skill was taken from a target. One constructor accepts the effect that granted
 * the skill and the other the removal effect; both keep the skill id, which is empty when the
 * effect is null.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class RemoveSkillOutcome : BaseEffectOutcome
	{
		public string SkillId { get; private set; }

		public RemoveSkillOutcome(GrantSkillEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			SkillId = (effect == null) ? string.Empty : effect.SkillId;
		}

		public RemoveSkillOutcome(RemoveSkillEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			SkillId = (effect == null) ? string.Empty : effect.SkillId;
		}

		public override string ToString()
		{
			return string.Format("Remove skill: Perp: {0} - Target: {1} - Skill: {2}", Perpetrator.UniqueId, Target.UniqueId,
				SkillId);
		}
	}
}
