/*
 * Moments at which skills may activate, from battle start through to turn end.
 */
namespace Branevia.Pepe.Battle.Skills {
    public enum EActivationMoment {
        None,
        BattleStart,
        TurnStart,
        BeforeActiveSkillExecution,
        ActiveSkillExecution,
        Counter,
        OnDamageActivation,
        OnHealActivation,
        AfterSkill,
        TurnEnd
    }
}
