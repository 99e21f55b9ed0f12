/*
 * Describes an instant effect that changes a turn meter by a power value.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class ChangeTurnMeterEffect : BaseInstantEffect
    {
        public ChangeTurnMeterEffect(
            float power,
            float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            Power = power;
        }

        public float Power { get; private set; }

    }
}
