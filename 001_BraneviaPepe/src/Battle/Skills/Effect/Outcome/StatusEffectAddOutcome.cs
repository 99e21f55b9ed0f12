/*
 * Records a status effect placed on a target for a number of turns, together with the event that
 * caused it. The timed base keeps the effect and its duration, and ToString shows the type and
 * duration before the two ids.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class StatusEffectAddOutcome : BaseTimedEffectOutcome<StatusEffectUnit>
	{
		/// <summary>
		/// The type of status effect added.
		/// </summary>
		public EStatusEffectType StatusEffectType { get; private set; }
		/// <summary>
		/// The active-effect event that led to this status effect being added.
		/// </summary>
		public EActiveEffectEvent SourceEvent { get; private set; }

		public StatusEffectAddOutcome(StatusEffectUnit effect, int duration, PrankCharacter perpetrator,
				PrankCharacter target, EActiveEffectEvent eventType) : base(effect, duration, perpetrator, target)
		{
			StatusEffectType = effect.StatusEffectType;
			SourceEvent = eventType;
		}

		public override string ToString()
		{
			return string.Format("Added: {0} ({1}) ({2}) -> ({3})", StatusEffectType, Duration, Perpetrator.UniqueId,
					Target.UniqueId);
		}
	}
}
