/*
 * Records a cooldown reduction on one of a target's skills. The typed base keeps the effect, so
 * ToString can read its reduction amount.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class DecreaseCooldownOutcome : BaseEffectOutcome<DecreaseCooldownEffect>
	{
		public string SkillId { get; private set; }

		public DecreaseCooldownOutcome(DecreaseCooldownEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
			SkillId = effect.SkillId;
		}

		/// <summary>
		/// Lets the caller name the affected skill instead of taking the effect's own skill id.
		/// </summary>
		public DecreaseCooldownOutcome(string skillId, DecreaseCooldownEffect effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
			SkillId = skillId;
		}

		public override string ToString()
		{
			// Reads Reduction from the originating effect, so a non-null effect is required here.
			return string.Format("Cooldown reduction ({0} -> {1}): {2} CD reduced by {3}", Perpetrator.UniqueId,
					Target.UniqueId, SkillId, OriginatingEffect.Reduction);
		}
	}
}
