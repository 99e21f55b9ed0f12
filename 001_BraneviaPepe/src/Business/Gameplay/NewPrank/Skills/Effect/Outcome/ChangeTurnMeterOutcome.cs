/*
 * Records a change to a target's turn meter by Amount. Unlike the stat outcomes it keeps no before
 * or after value, and ToString logs only the target id and the amount.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class ChangeTurnMeterOutcome : BaseEffectOutcome
    {
        public ChangeTurnMeterOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, float amount)
            : base(effect, perpetrator, target)
        {
            Amount = amount;
        }

        public float Amount { get; private set; }

        public override string ToString()
        {
            return string.Format("Change turn meter: {0} - Amount: {1}", Target.UniqueId, Amount);
        }
    }
}
