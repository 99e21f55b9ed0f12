/*
 * Wraps an action as a queue command at minimum priority by default; Execute only runs the action,
 * so a null action throws there.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class CallbackQueueCommand : BaseQueueCommand
    {
        private readonly Action _callback;

        public CallbackQueueCommand(Action callback, EQueuePriority priority = EQueuePriority.Minimum) : base(priority)
        {
            _callback = callback;
        }

        public override void Execute()
        {
            _callback.Invoke();
        }
    }
}
