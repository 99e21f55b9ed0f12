/*
 * Health with a maximum (BaseValue) rebuilt from the starting health and three accumulated
 * bonuses, and a current value that damage and healing move between 0 and that maximum. When
 * bonuses raise the maximum, current health rises by the same amount; when they lower it, current
 * health is only capped.
 */
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Battle.Model.Stat {
  public class HealthStat : IStat<int>, IApplyStatBonus {
    private readonly int _initialHealth;
    private readonly int _minBaseHealth;
    private readonly int _maxBaseHealth;
    private float _addedFlatBonus;
    private float _addedTotalMultiplierBonus;
    private float _addedBaseMultiplierBonus;
    
    public int BaseValue { get; private set; }
    public int CurrentValue { get; private set; }
    float IStat.BaseValue => BaseValue;
    float IStat.CurrentValue => CurrentValue;
    public float CurrentPercent => (float)CurrentValue / BaseValue;

    public HealthStat(int initialHealth, int minBaseHealth, int maxBaseHealth) {
      _initialHealth = initialHealth;
      _minBaseHealth = minBaseHealth;
      _maxBaseHealth = maxBaseHealth;
      
      BaseValue = initialHealth;
      CurrentValue = initialHealth;
    }

    private HealthStat(HealthStat other) {
      _initialHealth = other._initialHealth;
      _minBaseHealth = other._minBaseHealth;
      _maxBaseHealth = other._maxBaseHealth;
      _addedFlatBonus = other._addedFlatBonus;
      _addedTotalMultiplierBonus = other._addedTotalMultiplierBonus;
      _addedBaseMultiplierBonus = other._addedBaseMultiplierBonus;
      
      BaseValue = other.BaseValue;
      CurrentValue = other.CurrentValue;
    }

    public HealthStat Clone() {
      return new HealthStat(this);
    }

    private void ConsolidateBuffs() {
      float baseMultiplier = 1.0f + _addedBaseMultiplierBonus;
      float totalMultiplier = 1.0f + _addedTotalMultiplierBonus;
      // The new maximum always starts from the starting health, not the previous maximum, and is
      // clamped to the min and max base health before rounding.
      float newBase = BattleMath.Clamp((_initialHealth * baseMultiplier + _addedFlatBonus) * totalMultiplier, _minBaseHealth, _maxBaseHealth);
      
      int previousBase = BaseValue;
      BaseValue = BattleMath.RoundToInt(newBase);
      int variation = BaseValue - previousBase;
      // Example: starting and base 100, current 80, then base multiplier bonus 0.2: base becomes
      // 120, variation 20, current 100. Removing the bonus gives base 100, variation -20, and
      // current stays at min(100, 100) = 100.
      CurrentValue = variation > 0 ? BattleMath.Min(BaseValue, CurrentValue + variation) : BattleMath.Min(BaseValue, CurrentValue);  // clamps it to the maximum if it exceeds from a healing
    }

    public void ModifyCurrentHealth(int variation) {
      int convertedVariation = BattleMath.RoundToInt(variation);
      // The result is clamped to 0 through BaseValue, so damage past zero stops at 0 and healing
      // stops at the maximum.
      CurrentValue = BattleMath.Clamp(CurrentValue + convertedVariation, 0, BaseValue);
    }

    private static bool IsAlmostZero(float value, float precision = 0.00001f) {
      return BattleMath.Abs(value) < precision;
    }

    public void AddFlatBonus(float flatValue) {
      _addedFlatBonus += flatValue;
      // Tiny leftovers are snapped to zero so that adding and then removing a bonus returns it to
      // exactly zero.
      if (IsAlmostZero(_addedFlatBonus)) {
        _addedFlatBonus = 0f;
      }
      ConsolidateBuffs();
    }

    public void AddTotalMultiplierBonus(float multiplier) {
      _addedTotalMultiplierBonus += multiplier;
      if (IsAlmostZero(_addedTotalMultiplierBonus)) {
        _addedTotalMultiplierBonus = 0f;
      }
      ConsolidateBuffs();
    }

    public void AddBaseMultiplierBonus(float baseMultiplier) {
      _addedBaseMultiplierBonus += baseMultiplier;
      if (IsAlmostZero(_addedBaseMultiplierBonus)) {
        _addedBaseMultiplierBonus = 0f;
      }
      ConsolidateBuffs();
    }
  }
}
