/*
 * Names the lock states of a home screen item: locked, unlocking and unlocked.
 */
namespace Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds
{
    public enum EHomeScreenItemLockState
    {
        Locked,
        Unlocking,
        Unlocked,
    }
}
