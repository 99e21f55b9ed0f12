/*
 * A composite step that starts every child's Start coroutine on the event proxy before waiting on
 * any of them, then yields each returned Coroutine in turn. Because the children run concurrently,
 * the step ends once the slowest has finished, whatever order they finish in.
 */
using System.Collections;
using Branevia.Pepe.Common.Decoupling;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
	public class ParallelStepComposite : BaseLoadingStep
	{
		protected ILoadingStep[] _steps;
		private IEventProxy _eventProxy;

		public ParallelStepComposite(IMessageRouter messageRouter, IEventProxy eventProxy, params ILoadingStep[] steps) : base(messageRouter)
		{
			_eventProxy = eventProxy;
			_steps = steps;
		}

		protected override IEnumerator StartStep()
		{
			var coroutineList = new Coroutine[_steps.Length];
			for (int index = 0; index < _steps.Length; index++)
			{
				coroutineList[index] = _eventProxy.StartCoroutine(_steps[index].Start());
			}

			for (int i = 0; i < coroutineList.Length; i++)
			{
				yield return coroutineList[i];
			}
		}
	}
}
