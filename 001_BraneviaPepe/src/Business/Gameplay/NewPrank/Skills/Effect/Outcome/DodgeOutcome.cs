/*
 * Wraps the outcome the target avoided and copies its effect, perpetrator and target, so the dodge
 * keeps the inner FeedbackStep. A null outcome throws in the constructor.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class DodgeOutcome : BaseEffectOutcome
    {
        public DodgeOutcome(IEffectOutcome outcome) : base(outcome.OriginatingEffect, outcome.Perpetrator, outcome.Target)
        {
            DodgedOutcome = outcome;
        }

        public IEffectOutcome DodgedOutcome { get; private set; }

        public override string ToString()
        {
            return string.Format("Dodge: {0}", DodgedOutcome);
        }
    }
}
