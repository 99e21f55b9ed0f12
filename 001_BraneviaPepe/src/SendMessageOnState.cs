/*
 * Animator state behaviour that, on entering its state, sends the Receiver message to Target when
 * a target is set; the public overload can be called directly.
 */
using UnityEngine;

public class SendMessageOnState : StateMachineBehaviour
{
	public string Receiver;
	public GameObject Target;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		OnStateEnter();
	}

	public void OnStateEnter()
	{
		if (Target != null)
		{
			Target.SendMessage(Receiver);
		}
	}
}
