/*
 * Records that a skill was granted to a target and keeps only the skill id. A null effect leaves
 * the id as an empty string, which ToString then prints after the perpetrator and target ids.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class GrantSkillOutcome : BaseEffectOutcome
	{
		public string SkillId { get; private set; }

		public GrantSkillOutcome(GrantSkillEffect effect, PrankCharacter perpetrator, PrankCharacter target)
				: base(effect, perpetrator, target)
		{
			SkillId = (effect == null) ? string.Empty : effect.SkillId;
		}

		public override string ToString()
		{
			return string.Format("Grant skill: Perp: {0} - Target: {1} - Skill: {2}", Perpetrator.UniqueId, Target.UniqueId, SkillId);
		}
	}
}
