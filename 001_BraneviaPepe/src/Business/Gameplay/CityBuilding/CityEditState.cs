/*
 * Names the city edit modes: none, building, editing, upgrading or remove.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public enum CityEditState
    {
        None = 0,
        Building,
        Editing,
        Upgrading,
        Remove
    }
}
