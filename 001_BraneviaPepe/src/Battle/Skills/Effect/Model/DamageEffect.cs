/*
 * Describes an instant damage effect with a power, a variance, and a flag that permits critical
 * hits.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class DamageEffect : BaseInstantEffect
    {
        public DamageEffect(bool canDealCriticalDamage, float power, float variance,
            float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            this.CanDealCriticalDamage = canDealCriticalDamage;
            this.Power = power;
            this.Variance = variance;
        }

        public bool CanDealCriticalDamage { get; private set; }
        public float Power { get; private set; }
        public float Variance { get; private set; }

    }
}
