/*
 * Runs its children strictly in order, nesting each child's Start coroutine to completion before
 * the next; with no children it ends at once.
 */
using System.Collections;

namespace Branevia.Pepe.Business.Loading
{
	public class SerialStepComposite : BaseLoadingStep
	{
		protected ILoadingStep[] _steps;

		public SerialStepComposite(IMessageRouter messageRouter, params ILoadingStep[] steps) : base(messageRouter)
		{
			_steps = steps;
		}

		protected override IEnumerator StartStep()
		{
			for (int i = 0; i < _steps.Length; i++)
			{
				yield return _steps[i].Start();
			}
		}
	}
}
