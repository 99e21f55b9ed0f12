/*
 * Immutable data for a timed change to one character stat, of the flat kind. It holds the same
 * fields as ChangeStatPercentEffect, so only the class tells the two apart, and both print the
 * same ToString header.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class ChangeStatFlatEffect : ITimedEffect
    {
        /// <summary>
        /// The parameter order is duration, chance, power, target, stat, feedback step. Chance and
        /// power are both floats, so a call that swaps them still compiles.
        /// </summary>
        public ChangeStatFlatEffect(int duration, float chance, float power, ETargetType target, ECharacterStat stat, int feedbackStep)
        {
            Duration = duration;
            Chance = chance;
            Target = target;            
            Power = power;            
            Stat = stat;
            FeedbackStep = feedbackStep;
        }
        public int Duration { get; private set; }

        public ETargetType Target { get; private set; }

        public float Power { get; private set; }

        public float Chance { get; private set; }

        /// <summary>
        /// BaseEffectOutcome copies this into every outcome built from this effect, where it
        /// becomes the outcome's FeedbackStep.
        /// </summary>
        public int FeedbackStep { get; private set; }

        public ECharacterStat Stat { get; private set; }

        public override string ToString()
        {
            var duration = NewPrankEffectDurationParser.ToString(Duration);
            return string.Format("* <i>Change stat effect:</i>\n - <b>Stat:</b> {0}\n - <b>Duration:</b> {1}\n - <b>Power:</b> {2}\n - <b>Target:</b> {3}\n - <b>Chance:</b> {4}", Stat, duration, Power, Target, Chance);
        }
    }
}
