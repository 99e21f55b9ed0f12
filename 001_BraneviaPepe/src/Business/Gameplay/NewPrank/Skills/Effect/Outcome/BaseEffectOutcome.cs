/*
 * Common fields for every outcome: the effect that caused it, who caused it, who it hit, and when
 * its feedback plays. The abstract ToString override forces each subclass to supply its own text.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public abstract class BaseEffectOutcome : IEffectOutcome
    {
        protected BaseEffectOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            OriginatingEffect = effect;
            Perpetrator = perpetrator;
            Target = target;
            // A null effect gives a FeedbackStep of 1. CounterOutcome depends on this because it
            // passes no effect.
            FeedbackStep = OriginatingEffect == null ? 1 : OriginatingEffect.FeedbackStep;
        }

        public IEffect OriginatingEffect { get; private set; }

        public PrankCharacter Perpetrator { get; private set; }

        public PrankCharacter Target { get; private set; }

        public int FeedbackStep { get; private set; }

        public abstract override string ToString();
    }
}
