/*
 * Records that a status effect on a target has ended. The typed base keeps the effect, and the
 * effect's status type is read at construction, so a null effect throws there.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class StatusEffectEndedOutcome : BaseEffectOutcome<StatusEffectUnit>
	{
		/// <summary>
		/// The type of status effect that ended.
		/// </summary>
		public EStatusEffectType StatusEffectType { get; private set; }

		public StatusEffectEndedOutcome(StatusEffectUnit effect, PrankCharacter perpetrator, PrankCharacter target)
			: base(effect, perpetrator, target)
		{
			StatusEffectType = effect.StatusEffectType;
		}

		public override string ToString()
		{
			return string.Format("Ended: {0} ({1}) -> ({2})", StatusEffectType, Perpetrator.UniqueId, Target.UniqueId);
		}
	}
}
