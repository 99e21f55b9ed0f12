/*
 * Queues a UI state change that executes only when its constraints pass and the home screen is the
 * sole active UI state.
 */
using Branevia.Pepe.Common.Util.UI;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class ChangeStateFromHomeScreenCommand : ChangeStateQueueComand
    {
        public ChangeStateFromHomeScreenCommand(string state, EQueuePriority priority, bool invalidDuringTutorial = false) :
            base(state, priority, invalidDuringTutorial)
        {
        }
        
        public override bool CanExecute()
        {
            return base.CanExecute() && UIManagerUtils.IsAtHomeScreenUIStateOnly();
        }
    }
}
