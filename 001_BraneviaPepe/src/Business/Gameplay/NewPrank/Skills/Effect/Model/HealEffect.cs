/*
 * Abstract shared data for heals: target, power, chance, a character stat, and feedback step. Only
 * subclasses can construct it, and each property is set once, in the constructor.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public abstract class HealEffect : IEffect
    {
        protected HealEffect(ETargetType targetType, float power, float chance, ECharacterStat stat, int feedbackStep)
        {
            Chance = chance;
            Power = power;
            Target = targetType;
            FeedbackStep = feedbackStep;
            Stat = stat;
        }

        public float Chance { get; private set; }

        public float Power { get; private set; }

        public ETargetType Target { get; private set; }

        public int FeedbackStep { get; private set; }

        public ECharacterStat Stat { get; private set; }
    }
}
