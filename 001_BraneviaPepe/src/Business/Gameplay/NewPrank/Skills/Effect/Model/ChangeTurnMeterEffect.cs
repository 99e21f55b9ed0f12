/*
 * Immutable data for a change to a character's turn meter. Unlike the stat effects it implements
 * IEffect, not ITimedEffect, and has no duration.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class ChangeTurnMeterEffect : IEffect
    {
        public ChangeTurnMeterEffect(float chance, float power, ETargetType target, int feedbackStep)
        {
            Chance = chance;
            Power = power;
            Target = target;
            FeedbackStep = feedbackStep;
        }

        public float Chance { get; private set; }

        /// <summary>
        /// This is the value ToString prints as Amount.
        /// </summary>
        public float Power { get; private set; }

        public ETargetType Target { get; private set; }

        public int FeedbackStep { get; private set; }

        public override string ToString()
        {
            return string.Format("* <i>Change turn meter effect:</i>\n - <b>Target: {0}\n - <b>Amount: {1}\n - <b>Chance: {2}\n", Target, Power, Chance);
        }
    }
}
