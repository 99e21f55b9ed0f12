/*
 * Lists the status effects a battle skill can apply, with None as zero. Buffs that force or raise
 * an outcome (taunt, sure hits, stat ups) come first, and debuffs that deny or lower them follow.
 */
namespace Branevia.Pepe.Battle.Skills.Enumeration
{
    [System.Flags]
    public enum EStatusEffectType
    {
        None = 0,
        Taunt,
        Hidden,
        SureCounter,
        SureCritical,
        SureDodge,
        HealOverTime,
        AttackUp,
        DefenseUp,
        SpeedUp,
        CounterChanceUp,
        CriticalChanceUp,
        DodgeChanceUp,
        Stun,
        DenyCounter,
        DenyCritical,
        DenyDodge,
        Silence,
        DamageOverTime,
        AttackDown,
        DefenseDown,
        SpeedDown,
        CounterChanceDown,
        CriticalChanceDown,
        DodgeChanceDown
    }
}
