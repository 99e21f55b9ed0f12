using UnityEngine;

namespace Branevia.Pepe.Common.Util.Animation
{
    /// <summary>
    /// Moves the UI element's animator into its shown (true) or hidden (false) state through a bool parameter.
    /// </summary>
    public class UIAnimationTransition : MonoBehaviour
    {
        [SerializeField]
        private string _transitionParameter = "Transition";

        public void DoTransition(bool transition)
        {
            var animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool(_transitionParameter, transition);
            }
        }
    }
}
