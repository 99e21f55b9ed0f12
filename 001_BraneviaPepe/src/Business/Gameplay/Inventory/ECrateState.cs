/*
 * Names a crate's state: unknown, unassigned, assigned, opened or fake.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    public enum ECrateState
    {
        Unknown,
        Unassigned,
        Assigned,
        Opened,
        Fake,
    }
}
