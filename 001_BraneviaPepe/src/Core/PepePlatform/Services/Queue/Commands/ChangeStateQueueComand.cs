/*
 * Base for state-change commands: it stores a target UI state and, on Execute, asks UIManager to
 * switch to it; subclasses add constraints or side effects.
 */
using Branevia.UI.Base;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class ChangeStateQueueComand : BaseQueueCommand
    {
        private readonly string _targetState;
        
        public ChangeStateQueueComand(string state, EQueuePriority priority, bool invalidDuringTutorial = false) : base(priority, invalidDuringTutorial)
        {
            _targetState = state;
        }

        public override void Execute()
        {
            UIManager.Instance.ChangeState(_targetState);
        }
    }
}
