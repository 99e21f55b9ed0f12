/*
 * Marks an alliance crate as unclaimed or claimed.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    public enum EAllianceCrateClaimState
    {
        Unclaimed,
        Claimed,
    }
}
