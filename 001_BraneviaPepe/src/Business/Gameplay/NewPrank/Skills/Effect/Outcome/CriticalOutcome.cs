/*
 * Marks another outcome as critical by wrapping it. It copies that outcome's effect, perpetrator
 * and target, so it shares the inner FeedbackStep. A null outcome throws in the constructor.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class CriticalOutcome : BaseEffectOutcome
    {
        public CriticalOutcome(IEffectOutcome outcome)
            : base(outcome.OriginatingEffect, outcome.Perpetrator, outcome.Target)
        {
            Outcome = outcome;
        }

        public IEffectOutcome Outcome { get; private set; }

        public override string ToString()
        {
            return string.Format("Critical: {0}", Outcome);
        }
    }
}
