/*
 * Describes an instant effect that steals status effects from a target. It holds which status
 * effect types may be taken and how many, and passes the chance, target type and feedback step to
 * the base instant effect.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
	public class StealStatusEffect : BaseInstantEffect
	{
		public Enumeration.EStatusEffectType[] StealableEffects { get; private set; }
		public int StealCount { get; private set; }

		public StealStatusEffect(Enumeration.EStatusEffectType[] stealableEffects,
												int stealCount,
												float chance,
												ETargetType targetType,
												int feedbackStep) :
				base(chance,
						targetType,
						feedbackStep)
		{
			StealableEffects = stealableEffects;
			StealCount = stealCount;
		}
	}
}
