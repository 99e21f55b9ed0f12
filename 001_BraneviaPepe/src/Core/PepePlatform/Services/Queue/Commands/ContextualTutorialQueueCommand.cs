/*
 * Queues the start of one contextual tutorial step. It runs only once the main tutorial is
 * finished, no other contextual step is running, and the UI is at the state named in the step's
 * first configuration. Execute starts the step and raises tutorial and live-ops update messages.
 */
using Branevia.Pepe.Business.UI;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;
using Branevia.Pepe.Common.Util.UI;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class ContextualTutorialQueueCommand : BaseQueueCommand
    {
        private readonly PlayerItemTutorialStep _playerItemTutorialStep;
        private readonly string _uiState;

        public ContextualTutorialQueueCommand(PlayerItemTutorialStep playerItemTutorialStep) :
            base(EQueuePriority.ContextualTutorialStep)
        {
            var stepData =
                ServiceFactory.Instance.Resolve<TutorialFacade>().GetStepData(playerItemTutorialStep.ItemId);
            // The step item's own priority is added to the base value; for example, a step
            // priority of 3 puts Priority 3 above the ContextualTutorialStep value.
            Priority += playerItemTutorialStep.GetGameItem<GITutorialStep>().Priority;

            _playerItemTutorialStep = playerItemTutorialStep;
            // Only the first configuration's UI state is used to decide where the step may start.
            _uiState = stepData.Configurations[0].UIState;
            
            AddConstraint(new TutorialFinishedConstraint());
            AddConstraint(new NotInContextualTutorialConstraint());
        }

        public override bool CanExecute()
        {
            // A city builder target requires the city builder to be the only active state; any
            // other target state is checked with IsAtUIState.
            return base.CanExecute() && (_uiState == UIStates.CITY_BUILDER ? UIManagerUtils.IsAtCityBuilderUIStateOnly() :
                       UIManagerUtils.IsAtUIState(_uiState));
        }

        public override void Execute()
        {
            ServiceFactory.Instance.Resolve<TutorialFacade>().StartContextualTutorialStep(_playerItemTutorialStep);
            MessageRouter.RaiseMessage(default(TutorialUpdateMessage));
            MessageRouter.RaiseMessage(new LiveOpsEventsUpdatedMessage());
        }
    }
}
