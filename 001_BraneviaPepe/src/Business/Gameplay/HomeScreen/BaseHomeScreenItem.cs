using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    /// <summary>
    /// Guards enter and leave calls so each runs only once per show, and only while unlocked.
    /// </summary>
    public abstract class BaseHomeScreenItem : MonoBehaviour, IHomeScreenItem
    {
        protected bool _isUnlocked;
        private bool _isBeingShown;

        protected abstract void OnEnterHomeScreen();
        protected abstract void OnBeforeLeaveHomeScreen();

        public virtual void SetUnlocked(bool unlocked)
        {
            _isUnlocked = unlocked;
        }

        public virtual void Initialize() { }

        public virtual void OnShow()
        {
            // This structure may seem strange, but we are working from assumptions and historically these methods
            // proved to be unreliable: mainly from bugs in the home screen slot manager how it shows and
            // hides the items
            if (_isUnlocked && !_isBeingShown)
            {
                _isBeingShown = true;
                OnEnterHomeScreen();
            }
        }

        public virtual void OnHide()
        {
            // This structure may seem strange, but we are working from assumptions and historically these methods
            // proved to be unreliable: mainly from bugs in the home screen slot manager how it shows and
            // hides the items
            if (_isUnlocked && _isBeingShown)
            {
                _isBeingShown = false;
                OnBeforeLeaveHomeScreen();
            }
        }
    }
}
