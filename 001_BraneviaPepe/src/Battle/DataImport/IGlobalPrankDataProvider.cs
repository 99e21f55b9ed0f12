/*
 * Names the global battle tuning values and exposes each one as a float through an indexer keyed
 * by the enum, so a caller reads a value as provider[EGlobalPrankVariable.SpeedMultiplier].
 */
namespace Branevia.Pepe.Battle.DataImport
{
    public enum EGlobalPrankVariable
    {
        /// <summary>
        /// None is the first member, so it is the value an unset EGlobalPrankVariable holds.
        /// </summary>
        None,
        SpeedMultiplier,
        DefenseMultiplier,
        CriticalMultiplier,
        MaxSpeedBarFillTime,
        BaseDodgeChance,
        BaseCounterChance,
        BaseLifestealPercentage,
        BaseIgnoreDefense,
        BaseIgnoreDodge,
        StatusEffectAttackUpBonus,
        StatusEffectDefenseUpBonus,
        StatusEffectSpeedUpBonus,
        StatusEffectCriticalChanceUpBonus,
        StatusEffectDodgeChanceUpBonus,
        StatusEffectCounterChanceUpBonus,
        StatusEffectAttackDownPenalty,
        StatusEffectDefenseDownPenalty,
        StatusEffectSpeedDownPenalty,
        StatusEffectCriticalChanceDownPenalty,
        StatusEffectDodgeChanceDownPenalty,
        StatusEffectCounterChanceDownPenalty,
        StatusEffectDamageOverTimePower,
        StatusEffectHealOverTimePower,
        /// <summary>
        /// Speed, defense and attack each get a max and a min percentage pair.
        /// </summary>
        SpeedMaxPercentage,
        SpeedMinPercentage,
        DefenseMaxPercentage,
        DefenseMinPercentage,
        AttackMaxPercentage,
        AttackMinPercentage
    }

    public interface IGlobalPrankDataProvider
    {
        float this[EGlobalPrankVariable variable] { get; }
    }
}
