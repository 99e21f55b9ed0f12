/*
 * Reads one stat of the target character as a number, so that it can be compared inside a
 * condition.
 */
using System;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter.Model
{
    public class StatParameter : IValueParameter
    {
        public readonly ECharacterStat Stat;
        public readonly bool IsPercent;

        public StatParameter(ECharacterStat stat, bool isPercent = false)
        {
            Stat = stat;
            IsPercent = isPercent;
        }

        public Single Evaluate(PrankCharacter perpetrator, PrankCharacter target)
        {
            // Attack, Defense, CriticalChance and Speed give the stat's CurrentValue, while
            // CurrentHealth gives the health's CurrentPercent rather than an absolute amount, so
            // health thresholds must be expressed on that percent scale. Any other stat throws
            // ArgumentException.
            switch (Stat)
            {
                case ECharacterStat.Attack: return target.Stats.Attack.CurrentValue;
                case ECharacterStat.Defense: return target.Stats.Defense.CurrentValue;
                case ECharacterStat.CriticalChance: return target.Stats.CriticalChance.CurrentValue;
                case ECharacterStat.Speed: return target.Stats.Speed.CurrentValue;
                case ECharacterStat.CurrentHealth: return target.Stats.Health.CurrentPercent;
            }
            throw new ArgumentException("Invalid parameters for condition. Could not find a viable stat for " + Stat);
        }
    }
}
