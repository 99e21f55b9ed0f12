/*
 * Queues a UI state change that, beyond its constraints, can execute only while the city builder
 * is the sole active UI state.
 */
using Branevia.Pepe.Common.Util.UI;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class ChangeStateCityBuilderCommand : ChangeStateQueueComand
    {
        public ChangeStateCityBuilderCommand(string state, EQueuePriority priority, bool invalidDuringTutorial = false) :
            base(state, priority, invalidDuringTutorial)
        {
        }
        
        public override bool CanExecute()
        {
            return base.CanExecute() && UIManagerUtils.IsAtCityBuilderUIStateOnly();
        }
    }
}
