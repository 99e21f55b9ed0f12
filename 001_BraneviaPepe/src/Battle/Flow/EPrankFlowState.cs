namespace Branevia.Pepe.Battle.Flow
{
    /// <summary>
    /// Represents possible flow states in a Prank battle.
    /// </summary>
    public enum EPrankFlowState
    {
        /// <summary>
        /// Order follows the battle from loading to end.
        /// </summary>
        None,
        Loading,
        BattleStart,
        Tick,
        TurnStart,
        WaitForInput,
        Prank,
        TurnEnd,
        BattleEnd
    }
}
