/*
 * Queues a minimum-priority UI state change that can run only after the tutorial is finished and
 * only from the city builder or home screen.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class ChangeStateCallbackQueueCommand : ChangeStateQueueComand
    {
        private readonly Action _callback;

        public ChangeStateCallbackQueueCommand(string state, Action callback = null) :
            base(state, EQueuePriority.Minimum)
        {
            _callback = callback;
            AddConstraint(new TutorialFinishedConstraint());
            AddConstraint(new AtCityBuilderOrHomeScreenStateConstraint());
        }

        public override void Execute()
        {
            // The optional callback runs before the state change is requested.
            _callback?.Invoke();
            base.Execute();
        }
    }
}
