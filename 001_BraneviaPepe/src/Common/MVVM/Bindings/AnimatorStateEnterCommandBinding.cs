/*
 * Invokes the bound command when the Animator enters a state whose name is listed in _stateNames.
 */
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Animation;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
	public class AnimatorStateEnterCommandBinding : CommandBinding, IAnimatorStateEnterHandler
	{
		[SerializeField][UsedImplicitly][Header("This component is used alongside StateMachineEventDispatcher in the Animator controller")][Header("Will only trigger when entering any 'State Names'")][Header("")] private string[] _stateNames;

		public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			foreach(var sInfo in _stateNames)
			{
				if(stateInfo.IsName(sInfo))
				{
					Invoke();
					// Stops at the first match so the command runs once even if several names
					// match.
					break;
				}
			}
		}
	}
}
