/*
 * Turns the end-match leave button into an open-crate button when a confirmed crate was won
 * outside a revenge match. InitializeStates builds the extra state around the visible state, and
 * UpdateState switches to it only from the leave-battle state.
 */
namespace Branevia.Pepe.Business.UI.EndMatch
{
    using Branevia.Pepe.Business.UI.Buttons.Decorators;
    using Branevia.Pepe.Common.FSM;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Model;
    using Frictionless;
    using UnityEngine;

    public class EndMatchRightButtonViewModel : LeaveBattleButtonViewModel
    {
        private IState _wonCrateState;

        protected override void InitializeStates()
        {
            base.InitializeStates();
            this._wonCrateState = new ActionButtonStateDecorator(ServiceFactory.Instance.Resolve<EndMatchFacade>().OpenCratePopupWithSafe, this._visibleState);
        }

        protected override void UpdateState()
        {
            base.UpdateState();

            if (!IsCurrentState(this._leaveBattleState))
            {
                return;
            }

            var endMatchService = ServiceFactory.Instance.Resolve<EndMatchService>();
            var matchmakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();

            // These are the same conditions OpenCratePopupWithSafe checks before it opens the
            // popup.
            if (endMatchService.WonCrate && endMatchService.CrateReceivedConfirmed && matchmakingFacade.PreviousStatus != EMatchmakingStatus.Revenge)
            {
                this.ChangeStateTo(this._wonCrateState);
            }
        }
    }
}
