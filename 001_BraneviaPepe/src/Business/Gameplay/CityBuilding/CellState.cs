/*
 * Marks a city-building cell as removed, open or closed, stored in one byte.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public enum CellState : byte
    {
        Removed = 0,
        Open = 1,
        Closed = 2
    }
}
