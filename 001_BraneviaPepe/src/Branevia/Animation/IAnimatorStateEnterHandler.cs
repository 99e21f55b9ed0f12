using UnityEngine;

namespace Branevia.Animation
{
    /// <summary>
    /// A component told by StateMachineEventDispatcher when its animator enters a state.
    /// </summary>
    public interface IAnimatorStateEnterHandler
    {
        void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    }
}
