/*
 * Names five player features, from alliance and competitive play to the solo star crate.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public enum PlayerFeatureType
    {
        Alliance,
        CompetitivePlay,
        Bank,
        Leaderboards,
        SoloStarCrate
    }
}
