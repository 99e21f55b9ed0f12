/*
 * Battle states in declared order, from None to BattleEnd, passed to
 * IPrankFlow.HandleCurrentState.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
  public enum EPrankMaestroStates
  {
    None,
    Loading,
    BattleStart,
    Tick,
    TurnStart,
    WaitForInput,
    Prank,
    TurnEnd,
    BattleEnd,
  }
}
