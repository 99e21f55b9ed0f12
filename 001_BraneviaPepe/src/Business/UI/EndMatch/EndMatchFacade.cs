/*
 * Coordinates leaving the end-of-match screen through UIManager states, the command queue and the
 * game state manager. IsOnEndMatch is set by StartEndMatch and cleared by HideEndMatch, which both
 * exit paths call first. LeaveBattle shows a loading state and requests the city builder state,
 * while OpenCratePopupWithSafe opens the crate popup for a won crate.
 */
namespace Branevia.Pepe.Business.UI.EndMatch
{
    using Frictionless;
    using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
    using Branevia.Pepe.Business.Management;
    using Branevia.Pepe.Business.UI.Bank;
    using Branevia.Pepe.Common.FSM;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Model;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using Branevia.Pepe.Core.PepePlatform.Services.Queue;
    using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
    using Branevia.UI.Base;

    public class EndMatchFacade
    {
        protected const int _endMatchLayer = 0;

        public bool IsOnEndMatch { get; private set; }
    
        public void ShowEndMatch(StageInfo currentStage)
        {
            UIManager.Instance.ChangeState("END_MATCH", currentStage);
        }

        public void StartEndMatch()
        {
            this.IsOnEndMatch = true;
        }

        public void HideEndMatch()
        {                 
            this.IsOnEndMatch = false;
            // End-match UI lives on layer 0, so hiding disables that layer.
            UIManager.Instance.DisableLayer(_endMatchLayer);
        }

        public void LeaveBattle(string uiState)
        {
            HideEndMatch();
            UIManager.Instance.ChangeState("LOADING_01");

            // The follow-up UI state is queued at most once, so repeated leave requests don't
            // stack commands.
            if (!string.IsNullOrEmpty(uiState))
            {
                var queueService = ServiceFactory.Instance.Resolve<QueueService>();
                if (!queueService.QueueContainsCommand<BattleModesChangeStateCommand>())
                {
                    queueService.Enqueue(new BattleModesChangeStateCommand(uiState));
                }
            }

            ServiceFactory.Instance.Resolve<PepeStateManager>().RequestStateChange(GameState.CityBuilder);
        }

        public void OpenCratePopupWithSafe()
        {
            this.HideEndMatch();

            var matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            var endMatchService = ServiceFactory.Instance.Resolve<EndMatchService>();

            // Only a won crate outside a revenge match continues; UiState is set even before the
            // crate is confirmed, but the popup opens only once it is.
            if (endMatchService.WonCrate && matchMakingFacade.PreviousStatus != EMatchmakingStatus.Revenge)
            {
                var uiFlow = ServiceFactory.Instance.Resolve<UiFlowFacade>();
                uiFlow.UiState = UiStateHelper.EndMatch;

                if (endMatchService.CrateReceivedConfirmed)
                {
                    // A safe attack grants the replacement crate; otherwise the raid target's own
                    // crate is shown.
                    string crateId = matchMakingFacade.IsAttackingSafe
                                         ? matchMakingFacade.SafeReplacementCrateId
                                         : matchMakingFacade.SelectedRaidTarget.Crate.Id;

                    var context = new OpenCrateContextData()
                    {
                        CrateItem = (GICrate)ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(crateId, GameItemType.Crate),
                        PrankWonCrateFx = true,
                    };
                    UIManager.Instance.ChangeState("CRATES_POPUP", context);
                }
            } 
        }
    }
}
