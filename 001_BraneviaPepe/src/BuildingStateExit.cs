/*
 * Raises OnBuildingStateInitCompleted, if anything is subscribed, each time an animator leaves a
 * state this behaviour is attached to.
 */
using UnityEngine;
using System;

[SharedBetweenAnimators]
public class BuildingStateExit : StateMachineBehaviour
{
    public Action OnBuildingStateInitCompleted;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        if (OnBuildingStateInitCompleted != null)
            OnBuildingStateInitCompleted();
    }
}
