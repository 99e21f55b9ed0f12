namespace Branevia.Pepe.Battle
{
    /// <summary>
    /// Where BattleLogger writes its lines.
    /// </summary>
    public delegate void BattleLogMethod(string message);

    /// <summary>
    /// The kinds of flow events BattleLogger writes, as a bit mask.
    /// </summary>
    [System.Flags]
    public enum BattleLogItems
    {
        NoLog = 0,
        BattleStart = 1 << 0,
        KO = 1 << 1,
        TurnStart = 1 << 2,
        StateChange = 1 << 3,
        ActionTimerUpdate = 1 << 4,
        PassiveSkillToggle = 1 << 5,
        SkillExecution = 1 << 6,
        OutOfTurnOutcomes = 1 << 7
    }
}
