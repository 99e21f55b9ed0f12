/*
 * Names the prank maestro states in order: none, loading, battle start, tick, turn start, waiting
 * for input, prank, turn end and battle end.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
    public enum EEPrankMaestroStates
    {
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
