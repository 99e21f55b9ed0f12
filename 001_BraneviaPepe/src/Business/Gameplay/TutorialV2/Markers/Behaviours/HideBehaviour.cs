/*
 * Hides the marked object when the component starts and shows it again on Release.
 */
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
    public class HideBehaviour : BaseTutorialMarkerBehavior
    {
        private bool _active;
        
        [UsedImplicitly]
        private void Start()
        {
            // Remembers whether the object was active so Release only reactivates what this hid.
            _active = gameObject.activeSelf;
            if (_active)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// If Release runs before Start, _active is still false, so the object's active state is
        /// left untouched.
        /// </summary>
        public override void Release()
        {
            if (_active)
            {
                gameObject.SetActive(true);
            }
            
            base.Release();
        }
    }
}
