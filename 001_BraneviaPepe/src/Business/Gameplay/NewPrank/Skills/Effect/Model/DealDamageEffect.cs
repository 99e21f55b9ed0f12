/*
 * Immutable data for one damage hit: target, power, variance, chance, whether it can be critical,
 * and feedback step.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class DealDamageEffect : IEffect
    {
        /// <summary>
        /// The argument order differs from the other effects: target comes first, and chance comes
        /// after power and variance. All three of those are floats, so a misordered call still
        /// compiles.
        /// </summary>
        public DealDamageEffect(ETargetType targetType, float power, float variance, float chance, bool canDealCriticalDamage, int feedbackStep)
        {
            Chance = chance;
            Power = power;
            Target = targetType;
            FeedbackStep = feedbackStep;
            Variance = variance;
            CanDealCriticalDamage = canDealCriticalDamage;
        }

        public float Chance { get; private set; }

        public float Power { get; private set; }

        public ETargetType Target { get; private set; }
        
        public bool CanDealCriticalDamage { get; private set; }
        
        public int FeedbackStep { get; private set; }

        public float Variance { get; private set; }

        /// <summary>
        /// Unlike most of the effects, this debug text also prints the feedback step.
        /// </summary>
        public override string ToString()
        {
            return string.Format("* <i>Deal damage effect:</i>\n - <b>Power:</b> {0}\n - <b>Variance:</b> {1}\n - <b>Chance:</b> {2}\n - <b>Target:</b> {3}\n - <b>Feedback Time:</b> {4}", Power, Variance, Chance, Target, FeedbackStep);
        }
    }
}
