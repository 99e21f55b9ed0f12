/*
 * Top-level game states, from Initialization at 0 to ReloadingPrank at 10; IPepeStateManager
 * reports these and requests changes between them.
 */
namespace Branevia.Pepe.Business.Management
{
    public enum GameState
    {
        Initialization,
        GameLoading,
        Updating,
        LoadingAssets,
        Authenticating,
        CityBuilder,
        Gacha,
        Matchmaking,
        Pranking,
        Intro,
        ReloadingPrank,
    }
}
