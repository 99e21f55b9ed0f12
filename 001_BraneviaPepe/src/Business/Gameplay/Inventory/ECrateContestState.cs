/*
 * Names a crate's contest status, from unknown through being contested and won to revenge
 * available or safe.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    public enum ECrateContestState
    {
        Unknown,
        NotContested,
        BeingContested,
        ContestWin,
        RevengeAvailable,
        Safe
    }
}
