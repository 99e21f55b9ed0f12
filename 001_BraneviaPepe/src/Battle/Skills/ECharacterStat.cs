/*
 * Names the character stats, from health and combat stats to the action timer, with None first.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum ECharacterStat
    {
        None,
        MaxHealth,
        CurrentHealth,
        Attack,
        Defense,
        Speed,
        CounterChance,
        CriticalChance,
        DodgeChance,
        Lifesteal,
        IgnoreDefense,
        IgnoreDodge,
        ActionTimer
    }
}
