/*
 * Numeric order differs from declaration order: sorting by value gives Common, Rare, Epic, then
 * Uncommon.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    public enum ECharacterRarity
    {
        Common = 0,
        Uncommon = 3,
        Rare = 1,
        Epic = 2
    }
}
