/*
 * Applies and reverts stat-changing status effects in stacks. The status type picks which
 * character stat is changed and which global variable supplies the per-stack amount, and the
 * effect's rounded power sets how many stacks go on. Each stack calls the subclass hook once and
 * adds the type's tags once. Remove repeats the same count with the opposite hook and removes the
 * tags, so the stat and tags only return to their earlier state if Apply and Remove get the same
 * effect. The turn hooks do nothing, and GetDescription formats the localized text with the total
 * change as a percentage.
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
    /// Provides the base mechanism to apply stat based status.
    /// </summary>
    public abstract class BaseChangeStatStatusEffectApplicator : IStatusEffectApplicator
    {
        /// <summary>
        /// Read again on every apply, remove and description rather than cached. If the global
        /// value changed between Apply and Remove, Remove would take off a different amount than
        /// was added.
        /// </summary>
        private readonly IGlobalPrankDataProvider _prankDataprovider;
        /// <summary>
        /// Used only by GetDescription to fetch the format string.
        /// </summary>
        private readonly LocalizationService _localeService;

        /// <summary>
        /// Resolves both dependencies from global factories once, at construction, rather than on
        /// each call.
        /// </summary>
        protected BaseChangeStatStatusEffectApplicator()
        {
            _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
            _prankDataprovider = PrankDataProviderFactory.GetFactory().GetGlobalDataProvider();
        }

        /// <inheritdoc cref="IStatusEffectApplicator.Apply"/>
        public IEnumerable<IEffectOutcome> Apply(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            // ToList builds the tag list once, because the same list is added again on every stack
            // in the loop below.
            var tagsToAdd = TagManager.GetStatusEffectTags(effect.StatusEffectType).ToList();

            var statusEffectType = effect.StatusEffectType;
            var prankCharacterStat = GetStat(target, statusEffectType);
            // GetStat above has already thrown ArgumentOutOfRangeException for any type outside
            // the twelve up/down kinds, so this lookup only sees mapped types.
            var statChangeAmount = GetStatChangeAmount(_prankDataprovider, statusEffectType);
            // Power is rounded to a whole stack count: 2.4 gives 2, and 2.5 also gives 2 under
            // Unity's round-half-to-even. Zero or negative power applies nothing but still returns
            // an outcome carrying that value.
            int statusValue = Mathf.RoundToInt(effect.Power);
            for (int i = 0; i < statusValue; i++)
            {
                // One hook call per stack. With an amount of 0.1 and power 3, the stat gets three
                // separate 0.1 changes, not one 0.3 change, and Remove takes them off one at a
                // time.
                ApplyStatBuff(prankCharacterStat, statChangeAmount);
                target.Tags.AddTag(tagsToAdd);
            }
            // The outcome reports the rounded stack count, not the raw power.
            return new[] { new ApplyStatusOutcome(effect, perpetrator, target, statusEffectType, statusValue) };
        }

        /// <inheritdoc cref="IStatusEffectApplicator.Remove"/>
        public IEnumerable<IEffectOutcome> Remove(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            var tagsToRemove = TagManager.GetStatusEffectTags(effect.StatusEffectType).ToList();

            var statusEffectType = effect.StatusEffectType;
            var prankCharacterStat = GetStat(target, statusEffectType);
            var statChangeAmount = GetStatChangeAmount(_prankDataprovider, statusEffectType);
            // Must round exactly as Apply does, so the same number of stacks is removed as was
            // added.
            int statusValue = Mathf.RoundToInt(effect.Power);
            for (int i = 0; i < statusValue; i++)
            {
                RemoveStatBuff(prankCharacterStat, statChangeAmount);
                target.Tags.RemoveTag(tagsToRemove);
            }
            
            // Wraps the same kind of ApplyStatusOutcome that Apply returns inside an
            // EffectEndedOutcome.
            return new[] { new EffectEndedOutcome(new ApplyStatusOutcome(effect, perpetrator, target, statusEffectType, statusValue)) };
        }

        /// <inheritdoc cref="IStatusEffectApplicator.ApplyOnTurnStart"/>
        public IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            // The stat change stays on the stat from Apply until Remove, so there is no per-turn
            // work.
            return Enumerable.Empty<IEffectOutcome>();
        }

        /// <inheritdoc cref="IStatusEffectApplicator.ApplyOnTurnEnd"/>
        public IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankModel prankModel, ApplyStatusEffect effect, PrankCharacter perpetrator, PrankCharacter target, PrankCharacterStats perpetratorStatsSnapshot)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        /// <summary>
        /// Applies one stack of the stat change to the <paramref name="stat"/>.
        /// </summary>
        /// <param name="stat">The stat to change.</param>
        /// <param name="amount">The change amount.</param>
        protected abstract void ApplyStatBuff(BasicCharacterStat stat, float amount);

        /// <summary>
        /// Removes one stack of the stat change from the <paramref name="stat"/>.
        /// </summary>
        /// <param name="stat">The stat to change.</param>
        /// <param name="amount">The change amount.</param>
        protected abstract void RemoveStatBuff(BasicCharacterStat stat, float amount);

        /// <summary>
        /// Maps each up/down pair onto the one stat both act on; for example, SpeedUp and SpeedDown
        /// both change ActionTimerSpeed. Any other status type throws.
        /// </summary>
        private static BasicCharacterStat GetStat(PrankCharacter prankCharacter, EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp:
                case EStatusEffectType.AttackDown:
                    return prankCharacter.GetStat(ECharacterStat.Attack);
                case EStatusEffectType.DefenseUp:
                case EStatusEffectType.DefenseDown:
                    return prankCharacter.GetStat(ECharacterStat.Defense);
                case EStatusEffectType.SpeedUp:
                case EStatusEffectType.SpeedDown:
                    return prankCharacter.GetStat(ECharacterStat.ActionTimerSpeed);
                case EStatusEffectType.CriticalChanceUp:
                case EStatusEffectType.CriticalChanceDown:
                    return prankCharacter.GetStat(ECharacterStat.Critical);
                case EStatusEffectType.DodgeChanceUp:
                case EStatusEffectType.DodgeChanceDown:
                    return prankCharacter.GetStat(ECharacterStat.DodgeChance);
                case EStatusEffectType.CounterChanceUp:
                case EStatusEffectType.CounterChanceDown:
                    return prankCharacter.GetStat(ECharacterStat.CounterChance);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(statusEffectType), statusEffectType, "[ChangeStatStatusEffectApplicator::GetStatBonus] Invalid status effect type");
            }
        }

        /// <summary>
        /// Each of the twelve types reads its own global variable, so up and down amounts are set
        /// separately. Both directions go through the same ApplyStatBuff, so whether a down type
        /// lowers the stat depends on the sign of the stored value and on the subclass hook.
        /// </summary>
        private static float GetStatChangeAmount(IGlobalPrankDataProvider globalDataProvider, EStatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case EStatusEffectType.AttackUp:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectAttackUpBonus);
                case EStatusEffectType.AttackDown:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectAttackDownPenalty);
                case EStatusEffectType.DefenseUp:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectDefenseUpBonus);
                case EStatusEffectType.DefenseDown:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectDefenseDownPenalty);
                case EStatusEffectType.SpeedUp:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectSpeedUpBonus);
                case EStatusEffectType.SpeedDown:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectSpeedDownPenalty);
                case EStatusEffectType.CriticalChanceUp:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectCriticalChanceUpBonus);
                case EStatusEffectType.CriticalChanceDown:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectCriticalChanceDownPenalty);
                case EStatusEffectType.DodgeChanceUp:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectDodgeChanceUpBonus);
                case EStatusEffectType.DodgeChanceDown:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectDodgeChanceDownPenalty);
                case EStatusEffectType.CounterChanceUp:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectCounterChanceUpBonus);
                case EStatusEffectType.CounterChanceDown:
                    return globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.StatusEffectCounterChanceDownPenalty);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(statusEffectType), statusEffectType, "[ChangeStatStatusEffectApplicator::GetStatBonus] Invalid status effect type");
            }
        }

        /// <summary>
        /// Multiplies the stack count by the per-stack amount and by 100 before formatting: 2
        /// stacks of 0.25 become 50 in the format's first placeholder. Throws for any type that
        /// GetStatChangeAmount does not map.
        /// </summary>
        public string GetDescription(EStatusEffectType type, int count)
        {
            var originalDescription = _localeService.GetLocalizedStatusEffectDescription(type);

            var description = string.Format(originalDescription, count * 100 * GetStatChangeAmount(_prankDataprovider, type));

            return description;
        }
    }
}
