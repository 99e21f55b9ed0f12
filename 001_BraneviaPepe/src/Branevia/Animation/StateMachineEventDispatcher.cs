using UnityEngine;

namespace Branevia.Animation
{
    /// <summary>
    /// Put on animator states: hands their enter and exit on to the handler components of the
    /// animator's game object.
    /// </summary>
    public class StateMachineEventDispatcher : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (IAnimatorStateEnterHandler handler in animator.GetComponents<IAnimatorStateEnterHandler>())
            {
                handler.OnStateEnter(animator, stateInfo, layerIndex);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            foreach (IAnimatorStateExitHandler handler in animator.GetComponents<IAnimatorStateExitHandler>())
            {
                handler.OnStateExit(animator, stateInfo, layerIndex);
            }
        }
    }
}
