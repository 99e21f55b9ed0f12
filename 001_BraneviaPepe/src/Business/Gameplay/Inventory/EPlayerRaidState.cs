/*
 * Names a player raid's state: pre-battle, started, ended, or attacked with a loss or a win.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    public enum EPlayerRaidState
    {
        AttackedLose,
        AttackedWin,
        Ended,
        PreBattle,
        Started,
    }
}
