/*
 * Queues a UI state change that is allowed from the city builder or from the two alliance screens.
 */
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Common.Util.UI;
using Branevia.UI.Base;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class ChangeStateCityBuilderOrAllianceCommand : ChangeStateQueueComand
    {
        public ChangeStateCityBuilderOrAllianceCommand(string state, EQueuePriority priority) :
            base(state, priority)
        {
        }

        public override bool CanExecute()
        {
            // True when the base constraints pass and only the city builder state is active, or
            // whenever either alliance state is active, regardless of the base constraints.
            return base.CanExecute() && UIManagerUtils.IsAtCityBuilderUIStateOnly() || 
                   UIManagerUtils.IsAtUIState(UIStates.ALLIANCE_RECOMMENDED) ||
                   UIManagerUtils.IsAtUIState(UIStates.ALLIANCE_JOINED_DETAILS);
        }
    }
}
