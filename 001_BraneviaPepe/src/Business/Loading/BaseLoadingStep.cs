/*
 * Every loading step's coroutine runs through Start here. It raises a started message carrying the
 * step, runs the subclass's StartStep as a nested coroutine to completion, then raises a finished
 * message. Composites and leaf steps both take this path.
 */
using System.Collections;

namespace Branevia.Pepe.Business.Loading
{
	public abstract class BaseLoadingStep : ILoadingStep
	{
		protected IMessageRouter _messageRouter;

		public BaseLoadingStep(IMessageRouter messageRouter)
		{
			_messageRouter = messageRouter;
		}

		public IEnumerator Start()
		{
			_messageRouter.RaiseMessage(new LoadingStepStartedMessage{Step = this});
			yield return StartStep();
			_messageRouter.RaiseMessage(new LoadingStepFinishedMessage{Step = this});
		}
		
		protected abstract IEnumerator StartStep();
	}
	
	public class LoadingStepFinishedMessage
	{
		public ILoadingStep Step;
	}

	public class LoadingStepStartedMessage
	{
		public ILoadingStep Step;
	}
}
