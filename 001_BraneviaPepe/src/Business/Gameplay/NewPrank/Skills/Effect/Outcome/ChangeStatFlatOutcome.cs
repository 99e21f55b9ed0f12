/*
 * Stat change outcome of the flat kind, with Amount printed as a raw number. With amount 5,
 * initial 100 and current 105 it prints "Amount: 5 (100 -> 105)". Stat multipliers can make the
 * after value differ from before plus amount.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class ChangeStatFlatOutcome : BaseChangeStatOutcome
    {
        public ChangeStatFlatOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, ECharacterStat stat, float amount, float initialValue, float currentValue)
            : base(effect, perpetrator, target, stat, amount, initialValue, currentValue)
        {
        }

        public override string ToString()
        {
            return string.Format("Change stat flat: {0} - Stat: {1} - Amount: {2} ({3} -> {4}) (note that stat multipliers may be in effect)", Target.UniqueId, Stat, Amount, InitialValue, CurrentValue);
        }
    }
}
