/*
 * Revenge item states; their declared order sets the values that RevengeServiceOnline sorts by
 * when picking one change per bank.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
  public enum EPlayerRevengeState
  {
    Expired,
    Spent,
    AttackFail,
    RaidInProgress,
    CrateReturned,
    Active,
    Available,
    UnstealableCrate
  }
}
