/*
 * Handles damage-over-time status. Applying and removing it only add or remove the status tags,
 * and the damage itself lands in the turn-start hook. That damage uses a snapshot of the
 * perpetrator's stats passed in by the caller, not the perpetrator's live stats. A knockout is
 * reported only when this tick is what takes health to zero or below.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Pepe.Common.Localization;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication
{
    /// <summary>
    /// Provides the default mechanism to apply <see cref="EStatusEffectType.DamageOverTime"/> status.
    /// </summary>
    public class DamageOverTimeStatusEffectApplicator : IStatusEffectApplicator
    {
        /// <summary>
        /// Used only to look up the description format.
        /// </summary>
        private readonly LocalizationService _localeService;

        public DamageOverTimeStatusEffectApplicator()
        {
            _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
        }

        /// <inheritdoc cref="IStatusEffectApplicator.Apply"/>
        public IEnumerable<IEffectOutcome> Apply(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            var tagsToAdd = TagManager.GetStatusEffectTags(effect.StatusEffectType);
            target.Tags.AddTag(tagsToAdd);

            return new[] { new ApplyStatusOutcome(effect, perpetrator, target, effect.StatusEffectType, Mathf.RoundToInt(effect.Power)) };
        }

        /// <inheritdoc cref="IStatusEffectApplicator.Remove"/>
        public IEnumerable<IEffectOutcome> Remove(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            var tagsToRemove = TagManager.GetStatusEffectTags(effect.StatusEffectType);
            target.Tags.RemoveTag(tagsToRemove);

            return new[] { new EffectEndedOutcome(new ApplyStatusOutcome(effect, perpetrator, target, effect.StatusEffectType, Mathf.RoundToInt(effect.Power))) };
        }
        /// <inheritdoc cref="IStatusEffectApplicator.ApplyOnTurnStart"/>
        public IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            // Power enters twice, here and in the damage line, so damage grows with its square.
            // With a global value of 0.5, power 2 and snapshot attack 10, the bonus is 1 and the
            // damage is 2 × 10 × 1 = 20.
            float DoTDamageBonus = prankModel.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectDamageOverTimePower) * effect.Power;
            int damageTable = Mathf.RoundToInt(effect.Power * perpetratorStatsSnapshot.Attack.CurrentValue * DoTDamageBonus);
            // Checked before the damage, so a target already at zero or below from another effect
            // still takes damage but gets no second knockout.
            bool wentDown = target.Stats.Health.CurrentValue <= 0;
            target.Stats.Health.Damage(damageTable);

            var dotOutcome = new DamageOverTimeOutcome(effect, perpetrator, target, effect.Power, damageTable);
            
            // Ignore additional Knockout death outcome to be applied if another effect already caused the knockout
            if (!wentDown && target.Stats.Health.CurrentValue <= 0)
            {
                // Sets the knockout flag on the target as well as returning the knockout outcome.
                target.IsKnockedOut = true;
                return new IEffectOutcome[] { dotOutcome, new KnockoutOutcome(effect, perpetrator, target) };
            }

            return new IEffectOutcome[] { dotOutcome };
        }
        /// <inheritdoc cref="IStatusEffectApplicator.ApplyOnTurnEnd"/>
        public IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        /// <summary>
        /// Fills the localized format with the raw stack count, not a scaled amount as the stat
        /// applicators do.
        /// </summary>
        public string GetDescription(EStatusEffectType type, int count)
        {
            var originalDescription = _localeService.GetLocalizedStatusEffectDescription(type);

            return string.Format(originalDescription, count );

        }
    }
}
