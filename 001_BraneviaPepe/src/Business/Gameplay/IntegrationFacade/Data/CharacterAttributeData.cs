/*
 * Holds a character's combat stats and evolution level, fixed at construction, and derives Power
 * from them through CharacterFacade.CalculatePower.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data
{
    public class CharacterAttributeData
    {
        public CharacterAttributeData(int attack, int defense, int health, int speed, int criticalChance, int evoLevel)
        {
            Attack = attack;
            Defense = defense;
            Health = health;
            Speed = speed;
            CriticalChance = criticalChance;
            EvolutionLevel = evoLevel;
        }

        public int Attack { get; private set; }
        public int Defense { get; private set; }
        public int Health { get; private set; }
        public int Speed { get; private set; }
        public int CriticalChance { get; private set; }
        public int EvolutionLevel { get; private set; }

        public int Power
        {
            // Power is not cached; it is recomputed from the stored stats on every read.
            get { return CharacterFacade.CalculatePower(Attack, Defense, Health, Speed, EvolutionLevel); }
        }
    }
}
