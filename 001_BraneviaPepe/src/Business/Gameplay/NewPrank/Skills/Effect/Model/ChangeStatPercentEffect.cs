/*
 * Immutable data for a timed change to one character stat, of the percent kind. Its fields and
 * constructor order match ChangeStatFlatEffect, so only the type separates the two.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class ChangeStatPercentEffect : ITimedEffect
    {
        /// <summary>
        /// Chance and power are both floats, so a call that swaps them still compiles.
        /// </summary>
        public ChangeStatPercentEffect(int duration, float chance, float power, ETargetType target, ECharacterStat stat, int feedbackStep)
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

        /// <summary>
        /// Stored as a plain float. The matching outcome formats its Amount with a percent pattern,
        /// where 0.2 shows as 20%.
        /// </summary>
        public float Power { get; private set; }

        public float Chance { get; private set; }

        public int FeedbackStep { get; private set; }

        public ECharacterStat Stat { get; private set; }

        /// <summary>
        /// The header text is the same as the flat effect's, so log lines alone do not tell the two
        /// apart.
        /// </summary>
        public override string ToString()
        {
            var duration = NewPrankEffectDurationParser.ToString(Duration);
            return string.Format("* <i>Change stat effect:</i>\n - <b>Stat:</b> {0}\n - <b>Duration:</b> {1}\n - <b>Power:</b> {2}\n - <b>Target:</b> {3}\n - <b>Chance:</b> {4}", Stat, duration, Power, Target, Chance);
        }
    }
}
