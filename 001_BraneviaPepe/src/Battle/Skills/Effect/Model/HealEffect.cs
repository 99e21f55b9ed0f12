/*
 * Describes an instant heal whose power is paired with a character stat and a stat source, telling
 * a handler which stat to base the healing on.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class HealEffect : BaseInstantEffect
    {
        public HealEffect(float power, ECharacterStat characterStat, EHealEffectStatSource statSource, float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            this.Power = power;
            this.Stat = characterStat;
            this.StatSource = statSource;
        }

        public float Power { get; private set; }
        public ECharacterStat Stat { get; private set; }
        public EHealEffectStatSource StatSource { get; private set; }
    }
}
