/*
 * Immutable data for one timed status effect: which status, its duration, power and chance, the
 * target, and the feedback step. Every property is set only by the constructor.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class ApplyStatusEffect : ITimedEffect
    {
        public ApplyStatusEffect(int duration, float chance, float power, ETargetType target, EStatusEffectType statusEffectType, int feedbackStep)
        {
            Duration = duration;
            Chance = chance;
            Power = power;
            Target = target;
            StatusEffectType = statusEffectType;
            FeedbackStep = feedbackStep;
        }
        public int Duration { get; private set; }

        public float Chance { get; private set; }
        public float Power { get; private set; }
        public ETargetType Target { get; private set; }
        /// <summary>
        /// BaseEffectOutcome copies this into every outcome built from this effect.
        /// </summary>
        public int FeedbackStep { get; private set; }

        /// <summary>
        /// This is the key for the lookup in StatusEffectApplicatorFactory. It is also copied into
        /// the ApplyStatusOutcome that the tag applicators return.
        /// </summary>
        public EStatusEffectType StatusEffectType { get; private set; }

        public override string ToString()
        {
            // NewPrankEffectDurationParser turns Duration into text before formatting. The rest of
            // the string is rich-text debug output.
            var duration = NewPrankEffectDurationParser.ToString(Duration);
            return string.Format("* <i>Apply status effect:</i>\n - <b>Effect type:</b> {0}\n - <b>Duration:</b> {1}\n - <b>Power:</b> {2}\n - <b>Target:</b> {3}\n - <b>Chance:</b> {4}", StatusEffectType, duration, Power, Target, Chance);
        }
    }
}
