/*
 * Invokes the bound command when the Animator leaves a state whose name is listed in _stateNames,
 * as reported through the state-exit handler interface.
 */
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Animation;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	public class AnimatorStateExitCommandBinding : CommandBinding, IAnimatorStateExitHandler
	{
		[SerializeField][UsedImplicitly][Header("This component is used alongside StateMachineEventDispatcher in the Animator controller")][Header("Will only trigger when leaving any 'State Names'")][Header("")] private string[] _stateNames;
		
		#region IAnimatorStateExitHandler

		public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			foreach(var sInfo in _stateNames)
			{
				if(stateInfo.IsName(sInfo))
				{
					Invoke();
					// Breaking after the first match keeps the command to one call per exit.
					break;
				}
			}
		}
		#endregion
	}
}
