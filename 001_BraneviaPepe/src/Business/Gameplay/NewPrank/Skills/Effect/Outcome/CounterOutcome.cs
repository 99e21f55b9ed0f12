/*
 * Records a counter by Perpetrator against Target. It has no originating effect, so its
 * FeedbackStep is always 1.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class CounterOutcome : BaseEffectOutcome
    {
        public CounterOutcome(PrankCharacter perpetrator, PrankCharacter target) : base(null, perpetrator, target)
        {
        }

        public override string ToString()
        {
            return string.Format("Counter: {0} -> Target: {1}", Perpetrator.UniqueId, Target.UniqueId);
        }
    }
}
