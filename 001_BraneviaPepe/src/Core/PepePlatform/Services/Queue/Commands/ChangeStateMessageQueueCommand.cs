/*
 * Queues a UI state change that first raises a message of any type. It can run only after the
 * tutorial and only from the home screen, with ChangeUiState priority by default.
 */
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class ChangeStateMessageQueueCommand<T> : ChangeStateQueueComand
    {
        private readonly T _message;

        public ChangeStateMessageQueueCommand(string state, T message, EQueuePriority priority = EQueuePriority.ChangeUiState) :
            base(state, priority)
        {
            _message = message;
            AddConstraint(new TutorialFinishedConstraint());
            AddConstraint(new AtHomeScreenStateConstraint());
        }

        public override void Execute()
        {
            // The message is raised before the state change is requested.
            MessageRouter.RaiseMessage(_message);
            base.Execute();
        }
    }
}
