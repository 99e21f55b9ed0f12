/*
 * Reduces either a stored attribute record or live battle stats to the same five integers, so
 * description text reads them the same way from both sources.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// The character values that skill descriptions quote ("[50-attack]" is half the attack).
    /// </summary>
    public class LocalizationCharacterAttributes
    {
        public LocalizationCharacterAttributes(CharacterAttributeData attributes)
        {
            Attack = attributes.Attack;
            Defense = attributes.Defense;
            Health = attributes.Health;
            Speed = attributes.Speed;
            Critical = attributes.CriticalChance;
        }

        public LocalizationCharacterAttributes(PrankCharacterStats stats)
        {
            // Battle values are cast, which drops the fraction toward zero: an attack of 12.9
            // becomes 12.
            Attack = (int)stats.Attack.CurrentValue;
            Defense = (int)stats.Defense.CurrentValue;
            // Health is taken without a cast.
            Health = stats.Health.CurrentValue;
            Speed = (int)stats.Speed.CurrentValue;
            Critical = (int)stats.CriticalChance.CurrentValue;
        }

        public int Attack { get; private set; }
        public int Defense { get; private set; }
        public int Health { get; private set; }
        public int Speed { get; private set; }
        public int Critical { get; private set; }
    }
}
