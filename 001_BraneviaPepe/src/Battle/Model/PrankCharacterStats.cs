/*
 * Keeps one character's battle stats as ten stat objects: health, attack, defense and speed built
 * with numeric ranges, plus six percent stats. Either public constructor fills the set, and the
 * defaulted one derives each range from its base value. Copy and Clone fill the set from each
 * stat's own Clone result.
 */
using Branevia.Pepe.Battle.Model.Stat;

namespace Branevia.Pepe.Battle.Model
{
    public class PrankCharacterStats
    {
        /// <summary>
        /// Assigns each given stat as passed, with no checks, so a null argument leaves that stat
        /// null until Copy replaces it.
        /// </summary>
        public PrankCharacterStats(HealthStat healthStat, FloatRangeStat attackStat, FloatRangeStat defenseStat, FloatRangeStat speedStat,
            PercentStat criticalStat, PercentStat counterStat, PercentStat dodgeStat, PercentStat lifestealStat, PercentStat ignoreDefenseStat, PercentStat ignoreDodgeStat)
        {
            Health = healthStat;
            Attack = attackStat;
            Defense = defenseStat;
            Speed = speedStat;
            CriticalChance = criticalStat;
            CounterChance = counterStat;
            DodgeChance = dodgeStat;
            LifestealPercent = lifestealStat;
            IgnoreDefense = ignoreDefenseStat;
            IgnoreDodge = ignoreDodgeStat;
        }

        /// <summary>
        /// Each range stat gets 1 and 10000 times its base as its other two arguments. For example,
        /// the default baseHealth of 1000 passes 1 and 10,000,000, and baseAttack 2 passes 1 and
        /// 20000. The six percent stats take only their base values, which default to 0.
        /// </summary>
        public PrankCharacterStats(int baseHealth = 1000, float baseAttack = 1f, float baseDefense = 1f, float baseSpeed = 1f,
            float baseCritical = 0f, float baseCounter = 0f, float baseDodge = 0f, float baseLifesteal = 0f, float baseIgnoreDefense = 0f, float baseIgnoreDodge = 0f)
            : this(
                new HealthStat(baseHealth, 1, 10000 * baseHealth),
                new FloatRangeStat(baseAttack, 1f, 10000f * baseAttack),
                new FloatRangeStat(baseDefense, 1f, 10000f * baseDefense),
                new FloatRangeStat(baseSpeed, 1f, 10000f * baseSpeed),
                new PercentStat(baseCritical),
                new PercentStat(baseCounter),
                new PercentStat(baseDodge),
                new PercentStat(baseLifesteal),
                new PercentStat(baseIgnoreDefense),
                new PercentStat(baseIgnoreDodge))
        {

        }

        /// <summary>
        /// Used by Clone to build a new set from another set's stats through Copy.
        /// </summary>
        private PrankCharacterStats(PrankCharacterStats other)
        {
            Copy(other);
        }

        //Core Character Stats
        public HealthStat Health { get; private set; }

        public FloatRangeStat Attack { get; private set; }

        public FloatRangeStat Defense { get; private set; }

        public FloatRangeStat Speed { get; private set; }


        //Extra Character Stats
        public PercentStat CriticalChance { get; private set; }
        
        public PercentStat CounterChance { get; private set; }
        
        public PercentStat DodgeChance { get; private set; }

        public PercentStat LifestealPercent { get; private set; }

        public PercentStat IgnoreDefense { get; private set; }

        public PercentStat IgnoreDodge { get; private set; }

        /// <summary>
        /// Overwrites all ten stats with clones from other. A null other, or a null stat in other,
        /// throws NullReferenceException when that stat is read.
        /// </summary>
        public void Copy(PrankCharacterStats other)
        {
            Health = other.Health.Clone();
            Attack = other.Attack.Clone();
            Defense = other.Defense.Clone();
            Speed = other.Speed.Clone();
            CriticalChance = other.CriticalChance.Clone();
            CounterChance = other.CounterChance.Clone();
            DodgeChance = other.DodgeChance.Clone();
            LifestealPercent = other.LifestealPercent.Clone();
            IgnoreDefense = other.IgnoreDefense.Clone();
            IgnoreDodge = other.IgnoreDodge.Clone();
        }

        /// <summary>
        /// Returns a new set filled by Copy from this set.
        /// </summary>
        public PrankCharacterStats Clone()
        {
            return new PrankCharacterStats(this);
        }
    }
}
