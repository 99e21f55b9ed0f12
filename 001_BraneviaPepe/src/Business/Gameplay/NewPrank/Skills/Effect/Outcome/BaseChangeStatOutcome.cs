/*
 * Shared record for a stat change: which stat, the amount, and the stat value before and after.
 * The flat and percent outcomes add only their own ToString, which prints Amount as a raw number
 * or as a percentage.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public abstract class BaseChangeStatOutcome : BaseEffectOutcome
    {
        protected BaseChangeStatOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, ECharacterStat stat, float amount,
                                        float initialValue, float currentValue)
            : base(effect, perpetrator, target)
        {
            Stat = stat;
            Amount = amount;
            InitialValue = initialValue;
            CurrentValue = currentValue;
        }

        public ECharacterStat Stat { get; private set; }

        public float Amount { get; private set; }

        /// <summary>
        /// InitialValue and CurrentValue form a before-and-after pair taken around the change.
        /// </summary>
        public float InitialValue { get; private set; }

        public float CurrentValue { get; private set; }
    }
}
