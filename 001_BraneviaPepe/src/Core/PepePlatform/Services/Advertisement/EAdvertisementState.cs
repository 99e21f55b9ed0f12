/*
 * Advertisement lifecycle states, from NotInitialized through loading and showing to Rewarded,
 * Shown and UnrecoverableError. Values are implicit, so NotInitialized is 0.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Advertisement
{
    public enum EAdvertisementState // Keep in sync with Unity's Advertisement plugin
    {
        NotInitialized,
        InitializationFailed,
        Available,
        Loading,
        Unavailable,
        Loaded,
        ShowFailed,
        LoadFailed,
        Rewarded,
        Shown,
        UnrecoverableError
    }
}
