using UnityEngine;

namespace Branevia.Animation
{
    /// <summary>
    /// A component told by StateMachineEventDispatcher when its animator leaves a state.
    /// </summary>
    public interface IAnimatorStateExitHandler
    {
        void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    }
}
