/*
 * Fires the configured Animator trigger, by name, each time this tutorial-gated button is pressed.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class CityBuilderAnimationButton : CityBuilderButton
    {
        public Animator Animator;
        public string OnClickTriggerName;

        protected override void OnButtonPressed()
        {
            Animator.SetTrigger(OnClickTriggerName);
        }
    }
}
