/*
 * A float stat held between a fixed minimum and maximum, built from a base value and three
 * accumulated bonuses. Every bonus change recomputes the cached current value, which is clamped,
 * and stores the unclamped value beside it; the copy constructor carries all of this over for
 * Clone.
 */
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Battle.Model.Stat {
  public class FloatRangeStat : IStat<float>, IApplyStatBonus {
    private readonly float _minValue;
    private readonly float _maxValue;
    private float _addedFlatBonus;
    private float _addedTotalMultiplierBonus;
    private float _addedBaseMultiplierBonus;
    
    public float BaseValue { get; private set; }
    public float CurrentValue { get; private set; }
    public float UnclampedValue { get; private set; }
    
    public FloatRangeStat(float initialValue, float minValue, float maxValue) {
      _minValue = minValue;
      _maxValue = maxValue;
      
      // Only the starting base value is clamped here; bonuses can later push the computed result
      // past the range, and CacheCurrentValue clamps that.
      BaseValue = BattleMath.Clamp(initialValue, minValue, maxValue);
      CacheCurrentValue();
    }
    
    protected FloatRangeStat(FloatRangeStat other) {
      _minValue = other._minValue;
      _maxValue = other._maxValue;
      _addedFlatBonus = other._addedFlatBonus;
      _addedTotalMultiplierBonus = other._addedTotalMultiplierBonus;
      _addedBaseMultiplierBonus = other._addedBaseMultiplierBonus;
      
      BaseValue = other.BaseValue;
      CurrentValue = other.CurrentValue;
      UnclampedValue = other.UnclampedValue;
    }

    public FloatRangeStat Clone() {
      return new FloatRangeStat(this);
    }

    private void CacheCurrentValue() {
      float baseMultiplier = 1.0f + _addedBaseMultiplierBonus;
      float totalMultiplier = 1.0f + _addedTotalMultiplierBonus;
      
      // Example: base 10 with base multiplier bonus 0.5, flat bonus 2 and total multiplier bonus
      // 0.1 gives (10 * 1.5 + 2) * 1.1 = 18.7; with a maximum of 15, CurrentValue is 15 and
      // UnclampedValue stays 18.7.
      float updatedValue = (BaseValue * baseMultiplier + _addedFlatBonus) * totalMultiplier;
      if (updatedValue < _minValue) {
        CurrentValue = _minValue;
      } else if (updatedValue > _maxValue) {
        CurrentValue = _maxValue;
      } else {
        CurrentValue = updatedValue;
      }

      UnclampedValue = updatedValue;
    }

    private static bool IsAlmostZero(float value, float precision = 0.00001f) {
      return BattleMath.Abs(value) < precision;
    }

    public void AddFlatBonus(float flatValue) {
      _addedFlatBonus += flatValue;
      // Snapping tiny leftovers to zero keeps float error from adding and later removing the same
      // bonus out of the sum.
      if (IsAlmostZero(_addedFlatBonus)) {
        _addedFlatBonus = 0f;
      }
      CacheCurrentValue();
    }

    public void AddTotalMultiplierBonus(float multiplier) {
      _addedTotalMultiplierBonus += multiplier;
      if (IsAlmostZero(_addedTotalMultiplierBonus)) {
        _addedTotalMultiplierBonus = 0f;
      }
      CacheCurrentValue();
    }

    public void AddBaseMultiplierBonus(float baseMultiplier) {
      _addedBaseMultiplierBonus += baseMultiplier;
      if (IsAlmostZero(_addedBaseMultiplierBonus)) {
        _addedBaseMultiplierBonus = 0f;
      }
      CacheCurrentValue();
    }
  }
}
