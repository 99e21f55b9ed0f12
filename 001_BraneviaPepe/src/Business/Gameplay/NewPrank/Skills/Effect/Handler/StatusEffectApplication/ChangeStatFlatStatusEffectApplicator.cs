/*
 * Makes each stack of a stat status effect an additive change. A stack adds the configured amount
 * as a modifier, and removal takes off a modifier of that same amount.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication
{
    /// <summary>
    /// Provides a mechanism to apply additions of stat values.
    /// </summary>
    public sealed class ChangeStatFlatStatusEffectApplicator : BaseChangeStatStatusEffectApplicator
    {
        protected override void ApplyStatBuff(BasicCharacterStat stat, float amount)
        {
            stat.AddModifier(amount);
        }

        /// <summary>
        /// Needs the same amount that Apply used.
        /// </summary>
        protected override void RemoveStatBuff(BasicCharacterStat stat, float amount)
        {
            stat.RemoveModifier(amount);
        }
    }
}
