/*
 * Describes an instant damage effect given as a percentage, with a power and a variance.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class DamagePercentEffect : BaseInstantEffect
    {
        public DamagePercentEffect(float power, float variance,
            float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            Power = power;
            Variance = variance;
        }

        public float Power { get; private set; }
        public float Variance { get; private set; }
    }
}
