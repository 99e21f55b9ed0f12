/*
 * Serializable combat and progression values with defaults: attack and defense 100, critical
 * chance 0.1, and level, evolution and quality 1. Clone copies them field by field.
 */
using System;

namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    [Serializable]
    public class CharacterAttributes : ICloneable
    {
        public float Attack = 100;
        public float Defense = 100;
        public float DamageBonus;
        public float DamageResistance;
        public float ChanceToCritical = 0.1f;
        public int Evolution = 1;
        public int Level = 1;
        public int Quality = 1;

        public CharacterAttributes()
        {
            
        }

        /// <summary>
        /// Derived types can use this field copy because it is protected; every field is a value
        /// type, so the copy shares no state with the original.
        /// </summary>
        protected CharacterAttributes(CharacterAttributes original)
        {
            Attack = original.Attack;
            Defense = original.Defense;
            DamageBonus = original.DamageBonus;
            DamageResistance = original.DamageResistance;
            ChanceToCritical = original.ChanceToCritical;
            Level = original.Level;
            Evolution = original.Evolution;
            Quality = original.Quality;
        }
        
        public object Clone()
        {
            return new CharacterAttributes(this);
        }
    }

}
