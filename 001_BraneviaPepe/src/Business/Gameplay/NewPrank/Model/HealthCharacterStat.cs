/*
 * Tracks hit points as integers: a base value that also acts as the maximum, and a current value
 * that starts full, drops through Damage and rises through Heal. Both live in EncryptedData
 * wrappers, each given its own XorCipher in the private constructor that every other constructor
 * chains to first.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Security;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
    public class HealthCharacterStat
    {
        private readonly EncryptedData<int> _baseValueEncrypted;
        private readonly EncryptedData<int> _currentValueEncrypted;

        private HealthCharacterStat()
        {
            _baseValueEncrypted = new EncryptedData<int>(new XorCipher(128));
            _currentValueEncrypted = new EncryptedData<int>(new XorCipher(128));
        }

        public HealthCharacterStat(PrankCharacterStatInfo statInfo) : this()
        {
            // The float base is truncated toward zero, so 99.9 becomes 99.
            Initialize((int) statInfo.BaseValue);
        }

        public HealthCharacterStat(int baseValue) : this()
        {
            Initialize(baseValue);
        }

        /// <summary>
        /// Copies the current value as it is rather than refilling it to the base.
        /// </summary>
        private HealthCharacterStat(HealthCharacterStat stat) : this()
        {
            BaseValue = stat.BaseValue;
            CurrentValue = stat.CurrentValue;
        }

        public int BaseValue
        {
            get => _baseValueEncrypted.Get();
            private set => _baseValueEncrypted.Set(value);
        }

        public int CurrentValue
        {
            get => _currentValueEncrypted.Get();
            private set => _currentValueEncrypted.Set(value);
        }

        public float CurrentPercent
        {
            get
            {
                // Casting before dividing makes 30 of 120 give 0.25 instead of integer 0.
                return (float) CurrentValue / BaseValue;
            }
        }

        private void Initialize(int baseValue)
        {
            BaseValue = baseValue;
            CurrentValue = baseValue;
        }

        public void Damage(int amount)
        {
            // Floors at 0: 20 health taking 30 damage ends at 0.
            CurrentValue = Mathf.Max(0, CurrentValue - amount);
        }

        public void Heal(int amount)
        {
            // Caps at the base: 90 healed by 25 with base 100 ends at 100.
            CurrentValue = Mathf.Min(BaseValue, CurrentValue + amount);
        }

        public HealthCharacterStat Clone()
        {
            return new HealthCharacterStat(this);
        }
    }
}
