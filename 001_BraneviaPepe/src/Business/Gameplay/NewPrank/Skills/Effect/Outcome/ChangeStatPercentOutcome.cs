/*
 * Stat change outcome of the percent kind. The ##.##% pattern multiplies Amount by 100 and keeps
 * at most two decimals, so 0.15 prints "15%" and 0.12345 prints "12.35%".
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class ChangeStatPercentOutcome : BaseChangeStatOutcome
    {
        public ChangeStatPercentOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, ECharacterStat stat, float amount, float initialValue, float currentValue)
            : base(effect, perpetrator, target, stat, amount, initialValue, currentValue)
        {
        }

        public override string ToString()
        {
            return string.Format("Change stat %: {0} - Stat: {1} - Amount: {2:##.##%} ({3} -> {4})", Target.UniqueId, Stat, Amount, InitialValue, CurrentValue);
        }
    }
}
