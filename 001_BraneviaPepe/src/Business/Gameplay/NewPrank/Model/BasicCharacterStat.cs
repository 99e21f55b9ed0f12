/*
 * Holds one numeric character stat whose effective value comes from a base value, a summed
 * additive modifier and a summed multiplier, clamped between a minimum and a maximum fixed at
 * construction. Every stored number sits in its own EncryptedData wrapper and is reached only
 * through the properties' Get and Set calls. Each add or remove call updates a running sum and a
 * count, then calls CacheCurrentValue, so CurrentValue and UnclampedCurrentValue match the latest
 * inputs.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Exception;
using Branevia.Pepe.Business.Gameplay.NewPrank.Security;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
    /// <summary>
    /// Basic implementation of a stat for a given character
    /// Base Value is the value that it's considered as "default"
    /// Stat Multiplier affects the stat by multiplying values (such as Attack, Defense, Speed, etc).
    /// Stat Modifier affects the stat by adding a fixed value (such as Attack, Defense, Speed, etc).
    /// The Multiplier and Modifier is applied before the Maximum or Minimum value for the stat is applied
    /// </summary>
    public class BasicCharacterStat
    {
        /// <summary>
        /// Wraps the base value and absolute floor in a PrankCharacterStatInfo, with 0 and
        /// float.MaxValue as its remaining arguments, and defers to the main constructor.
        /// </summary>
        public BasicCharacterStat(float baseValue, float minValue) : this(new PrankCharacterStatInfo(baseValue, minValue, 0.0f, float.MaxValue))
        {
        }

        private readonly EncryptedData<float> _encryptedBaseValue = new XorEncryptedData<float>();
        private readonly EncryptedData<float> _encryptedCurrentValue = new XorEncryptedData<float>();
        private readonly EncryptedData<float> _encryptedUnclampedCurrentValue = new XorEncryptedData<float>();
        private readonly EncryptedData<float> _encryptedMaximumValue = new XorEncryptedData<float>();
        private readonly EncryptedData<float> _encryptedMinimumValue = new XorEncryptedData<float>();
        private readonly EncryptedData<float> _encryptedStatMultiplier = new XorEncryptedData<float>();
        /// <summary>
        /// Counts of applied multipliers and modifiers; the remove methods use them to refuse
        /// removal when none is applied and to spot the last removal.
        /// </summary>
        private readonly EncryptedData<int> _encryptedMultiplierCount = new XorEncryptedData<int>();
        private readonly EncryptedData<float> _encryptedStatModifier = new XorEncryptedData<float>();
        private readonly EncryptedData<int> _encryptedModifierCount = new XorEncryptedData<int>();

        public BasicCharacterStat(PrankCharacterStatInfo statInfo)
        {
            var baseValue = statInfo.BaseValue;
            var minValue = statInfo.MinimumValue;
            var maxPercent = statInfo.MaxPercentage;
            var minPercent = statInfo.MinimumPercentage;

            BaseValue = baseValue;
            StatMultiplier = 1.0f;
            MultiplierCount = 0;
            StatModifier = 0.0f;
            ModifierCount = 0;
            // Bounds are fractions of the base: base 50 with max percentage 1.5 gives a maximum of
            // 75, while a max percentage of float.MaxValue overflows the product to infinity for
            // bases of 2 or more.
            MaximumValue = baseValue * maxPercent;
            // The minimum is the larger of the absolute floor and the percentage floor: floor 1,
            // base 50, min percentage 0.5 gives 25.
            MinimumValue = Mathf.Max(minValue, baseValue * minPercent);

            // Must run last, since it reads the base, the sums and both bounds set above.
            CacheCurrentValue();
        }

        private BasicCharacterStat(BasicCharacterStat stat)
        {
            BaseValue = stat.BaseValue;
            StatMultiplier = stat.StatMultiplier;
            MultiplierCount = stat.MultiplierCount;
            StatModifier = stat.StatModifier;
            ModifierCount = stat.ModifierCount;
            MaximumValue = stat.MaximumValue;
            MinimumValue = stat.MinimumValue;

            CacheCurrentValue();
        }

        public float BaseValue
        {
            get => _encryptedBaseValue.Get();
            private set => _encryptedBaseValue.Set(value);
        }

        public float CurrentValue
        {
            get => _encryptedCurrentValue.Get();
            private set => _encryptedCurrentValue.Set(value);
        }

        public float UnclampedCurrentValue
        {
            get => _encryptedUnclampedCurrentValue.Get();
            private set => _encryptedUnclampedCurrentValue.Set(value);
        }

        public float MaximumValue
        {
            get => _encryptedMaximumValue.Get();
            private set => _encryptedMaximumValue.Set(value);
        }

        public float MinimumValue
        {
            get => _encryptedMinimumValue.Get();
            private set => _encryptedMinimumValue.Set(value);
        }

        public float StatMultiplier
        {
            get => _encryptedStatMultiplier.Get();
            private set => _encryptedStatMultiplier.Set(value);
        }

        public int MultiplierCount
        {
            get => _encryptedMultiplierCount.Get();
            private set => _encryptedMultiplierCount.Set(value);
        }

        public float StatModifier
        {
            get => _encryptedStatModifier.Get();
            private set => _encryptedStatModifier.Set(value);
        }

        public int ModifierCount
        {
            get => _encryptedModifierCount.Get();
            private set => _encryptedModifierCount.Set(value);
        }

        public BasicCharacterStat Clone()
        {
            return new BasicCharacterStat(this);
        }

        private void CacheCurrentValue()
        {
            // The modifier is added before the multiplier applies: base 100, modifier 20,
            // multiplier 1.5 gives 180 unclamped, and with a maximum of 150 CurrentValue becomes
            // 150 while UnclampedCurrentValue keeps 180.
            UnclampedCurrentValue = (BaseValue + StatModifier) * StatMultiplier;
            CurrentValue = Mathf.Clamp(UnclampedCurrentValue, MinimumValue, MaximumValue);
        }

        public void AddMultiplier(float multiplier)
        {
            ++MultiplierCount;
            // Multipliers add rather than compound: two calls with 0.5 give 1 + 0.5 + 0.5 = 2, not
            // 2.25.
            StatMultiplier += multiplier;
            CacheCurrentValue();
        }

        public void RemoveMultiplier(float multiplier)
        {
            // With nothing applied this only logs an error and leaves the stat unchanged, whereas
            // RemoveModifier throws in the same case.
            if (MultiplierCount <= 0)
            {
                DebugLog.Error("[BasicCharacterStat::RemoveMultiplier] Attempting to remove a multiplier when none is applied.", ELogCategory.Prank);
                return;
            }

            --MultiplierCount;
            // Removing the last one resets the sum to exactly 1 whatever amount is passed;
            // otherwise the given amount is subtracted without checking that it matches one that
            // was added.
            StatMultiplier = MultiplierCount == 0 ? 1.0f : StatMultiplier - multiplier;
            CacheCurrentValue();
        }

        public void AddModifier(float modifier)
        {
            ++ModifierCount;
            StatModifier += modifier;
            CacheCurrentValue();
        }

        public void RemoveModifier(float modifier)
        {
            if (ModifierCount <= 0)
            {
                throw new PrankGameplayException("[BasicCharacterStat::RemoveModifier] Attempting to remove a modifier when none is applied.");
            }
            --ModifierCount;
            // The last removal resets the sum to exactly 0, as in the multiplier case.
            StatModifier = ModifierCount == 0 ? 0.0f : StatModifier - modifier;
            CacheCurrentValue();
        }
    }
}
