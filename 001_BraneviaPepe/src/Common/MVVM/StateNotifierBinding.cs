/*
 * Animator state behaviour that passes state enter and exit on to methods named in its serialized
 * fields, on ViewModels found on the animator's object and each of its ancestors. For each
 * ViewModel met while walking up the hierarchy, ResolveMethod looks up a public method with that
 * name. It accepts the method only if its parameters are exactly (Animator, AnimatorStateInfo,
 * int). Each match is invoked, so several ViewModels up the chain can all receive the same
 * notification.
 */
using System.Reflection;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
	public class StateNotifierBinding : StateMachineBehaviour
	{
		[SerializeField]
		private string _onStateEnterMethodBinding;

		[SerializeField]
		private string _onStateExitMethodBinding;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (!string.IsNullOrEmpty(_onStateEnterMethodBinding))
			{
				TryInvoke(animator.gameObject, _onStateEnterMethodBinding, animator, stateInfo, layerIndex);
				base.OnStateEnter(animator, stateInfo, layerIndex);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (!string.IsNullOrEmpty(_onStateExitMethodBinding))
			{
				TryInvoke(animator.gameObject, _onStateExitMethodBinding, animator, stateInfo, layerIndex);
				base.OnStateEnter(animator, stateInfo, layerIndex);
			}
		}

		private static MethodInfo ResolveMethod(ViewModel candidateViewModel, string methodBinding)
		{
			MethodInfo resolvedMethod = null;
			// GetMethod with only a name finds public methods only, and it throws if more than one
			// method has that name.
			MethodInfo commandMethodInfo = candidateViewModel.GetType().GetMethod(methodBinding);

			if (commandMethodInfo != null)
			{
				ParameterInfo[] parameterInfo = commandMethodInfo.GetParameters();
				if (parameterInfo.Length == 3
					&& parameterInfo[0].ParameterType == typeof(Animator)
					&& parameterInfo[1].ParameterType == typeof(AnimatorStateInfo)
					&& parameterInfo[2].ParameterType == typeof(int)
				)
				{
					resolvedMethod = commandMethodInfo;
				}
			}

			return resolvedMethod;
		}

		private static void TryInvoke(GameObject rootObj, string commandBinding, Animator anim, AnimatorStateInfo stateInfo, int index)
		{
			if (string.IsNullOrEmpty(commandBinding))
			{
				return;
			}

			do
			{
				ViewModel bindingViewModelCandidate = rootObj.GetComponent<ViewModel>();
				if (bindingViewModelCandidate != null)
				{
					MethodInfo commandMethodInfo = ResolveMethod(bindingViewModelCandidate, commandBinding);
					if (commandMethodInfo != null)
					{
						commandMethodInfo.Invoke(bindingViewModelCandidate, new object[]
						{
							anim, // Animator
							stateInfo, // AnimatorStateInfo
							index, // int
						});
					}
				}
				// Moves on to the parent; the loop ends once the root object has been checked.
				rootObj = ((rootObj.transform.parent != null) ? rootObj.transform.parent.gameObject : null);
			} while (rootObj != null);
		}
	}
}
