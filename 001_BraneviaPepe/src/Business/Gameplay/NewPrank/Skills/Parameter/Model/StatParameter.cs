/*
 * Reads one stat of a character as a float for comparison conditions, choosing the stat with a
 * switch over the enum.
 */
using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model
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

        public virtual float Evaluate(PrankCharacter targetCharacter)
        {
            switch (Stat)
            {
                case ECharacterStat.Attack:
                    return targetCharacter.Stats.Attack.CurrentValue;
                case ECharacterStat.Defense:
                    return targetCharacter.Stats.Defense.CurrentValue;
                case ECharacterStat.Critical:
                    return targetCharacter.Stats.CriticalChance.CurrentValue;
                case ECharacterStat.ActionTimerSpeed:
                    return targetCharacter.Stats.Speed.CurrentValue;
                // Health is read as CurrentPercent while the other stats use CurrentValue, so a
                // health condition compares against a percent figure, not raw hit points.
                case ECharacterStat.CurrentHealth:
                    return targetCharacter.Stats.Health.CurrentPercent;
                // An unlisted stat throws when the condition is evaluated, not when it is built,
                // and the message names the stat.
                default:
                    throw new ArgumentException("Invalid parameters for condition. Could not find a viable stat for " + Stat);
            }
        }
    }
}
