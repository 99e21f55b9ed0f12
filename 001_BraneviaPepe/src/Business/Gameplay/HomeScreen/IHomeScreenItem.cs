/*
 * Lifecycle of a home screen item: initialize, show, hide, and set it locked or unlocked.
 */
namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    public interface IHomeScreenItem
    {
        void OnShow();
        void OnHide();
        void Initialize();
        void SetUnlocked(bool unlocked);
    }
}
