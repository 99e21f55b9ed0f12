/*
 * Outcome of a timed effect that also records a concrete duration as a whole tick count, separate
 * from the interval held in the effect's EffectDuration.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect
{
    public abstract class BaseTimedEffectOutcome<TTimedEffect> : BaseEffectOutcome<TTimedEffect> where TTimedEffect : BaseTimedEffect
    {
        protected BaseTimedEffectOutcome(TTimedEffect effect, int duration, PrankCharacter perpetrator, PrankCharacter target)
            : base(effect, perpetrator, target)
        {
            Duration = duration;
        }

        public int Duration { get; private set; }
    }
}
