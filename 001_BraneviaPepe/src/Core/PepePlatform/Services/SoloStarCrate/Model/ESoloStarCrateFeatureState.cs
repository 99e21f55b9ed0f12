/*
 * Feature states; Unknown is -1, so a default zero value means InProgress.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model
{
    public enum ESoloStarCrateFeatureState
    {
        Unknown = -1,
        InProgress = 0,
        ReadyToOpen = 1,
        Completed = 2
    }
}
