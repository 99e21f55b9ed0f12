/*
 * Names the phases of a live ops event: unknown, preview, started, claim and end.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    public enum ELiveOpsEventState
    {
        Unknown,
        Preview,
        Started,
        Claim,
        End
    }
}
