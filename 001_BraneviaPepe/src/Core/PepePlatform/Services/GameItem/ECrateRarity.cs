/*
 * Crate rarities with ascending explicit values, from Wood at 0 to Diamond at 3.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    public enum ECrateRarity
    {
        Wood = 0,
        Silver = 1,
        Gold = 2,
        Diamond = 3
    }
}
