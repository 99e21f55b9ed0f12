/*
 * Makes each stack of a stat status effect a multiplier on the stat. A stack adds the configured
 * amount as a multiplier, and removal takes off a multiplier of that same amount.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication
{
    /// <summary>
    /// Provides a mechanism to apply multiplications of stat values.
    /// </summary>
    public sealed class ChangeStatPercentStatusEffectApplicator : BaseChangeStatStatusEffectApplicator
    {
        protected override void ApplyStatBuff(BasicCharacterStat stat, float amount)
        {
            stat.AddMultiplier(amount);
        }

        protected override void RemoveStatBuff(BasicCharacterStat stat, float amount)
        {
            stat.RemoveMultiplier(amount);
        }
    }
}
