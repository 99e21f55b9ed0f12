/*
 * Forwards a trigger name to the shared AnimateWholeUI animator, for objects that hold no
 * reference to it.
 */
using UnityEngine;

namespace Branevia.Pepe.Misc.AnimationHelpers
{
    public class AnimateUIDispatcher : MonoBehaviour
    {
        private void DispatchUIAnimationTrigger(string trigger)
        {
            AnimateWholeUI.TriggerAnimation(trigger);
        }
    }
}
