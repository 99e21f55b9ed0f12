/*
 * Names the global tuning values that IGlobalPrankDataProvider returns as floats: base multipliers
 * and chances, status effect bonuses and penalties, and min and max percentage bounds for speed,
 * defense and attack.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport
{
  public enum EGlobalPrankVariable
  {
    /// <summary>
    /// None is the first member, so it is the default value of the type.
    /// </summary>
    None,
    SpeedMultiplier,
    DefenseMultiplier,
    CriticalMultiplier,
    MaxSpeedBarFillTime,
    BaseDodgeChance,
    BaseCounterChance,
    BaseLifestealPercentage,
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
    SpeedMaxPercentage,
    SpeedMinPercentage,
    DefenseMaxPercentage,
    DefenseMinPercentage,
    AttackMaxPercentage,
    AttackMinPercentage
  }
}
