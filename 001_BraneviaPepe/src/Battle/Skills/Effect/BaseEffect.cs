/*
 * Abstract base holding the chance, target type and feedback step that every skill effect carries,
 * all fixed at construction.
 */
namespace Branevia.Pepe.Battle.Skills.Effect
{
    public abstract class BaseEffect
    {
        protected BaseEffect(float chance, ETargetType targetType, int feedbackStep)
        {
            Chance = chance;
            Target = targetType;
            FeedbackStep = feedbackStep;
        }

        public float Chance { get; private set; }

        public ETargetType Target { get; private set; }

        public int FeedbackStep { get; private set; }
    }
}
