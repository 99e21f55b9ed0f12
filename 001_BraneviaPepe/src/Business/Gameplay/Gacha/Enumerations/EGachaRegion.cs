/*
 * Names the regions a gacha can belong to: city, desert or forest.
 */
namespace Branevia.Pepe.Business.Gameplay.Gacha.Enumerations
{
    public enum EGachaRegion
    {
        City,
        Desert,
        Forest
    }
}
