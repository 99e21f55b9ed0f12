/*
 * Deep link command that shows the prize character screen for a named character, unlocking it
 * first if needed. The orchestrator is given the character's id and the UI state to go to next,
 * then a nested SetUiStatesCommand switches to PRIZE_CHARACTER. An unknown name is logged; a
 * locked character whose unlock fails shows nothing.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public class SetUnlockCharacterCommand : BaseDeepLinkCommand
    {
        private readonly SetUiStatesCommand _uiStateCommand;
        private readonly string _charName;
        private readonly string _nextUiState;

        public SetUnlockCharacterCommand(string charName, string nextUiState, IDeepLinkCommand parent = null) : base(parent)
        {
            // Built without a parent, so executing it only changes the UI state; this command's
            // own parent has already run through the base Execute before Run.
            _uiStateCommand = new SetUiStatesCommand("PRIZE_CHARACTER");
            _nextUiState = nextUiState;
            _charName = charName;
        }

        protected override void Run()
        {
            var characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            CharacterDataInfo characterInfo = characterFacade.GetCharacterByName(_charName);
            if (characterInfo == null)
            {
                UnityEngine.Debug.LogErrorFormat("[DeepLink - SetCollectionCharCommand::Run()] Character '{0}' not found ", _charName);
                return;
            }
            var charId = characterInfo.GameItem.Id;
            if (characterInfo.Unlocked)
            {
                var prizeCharUnlockOrchestrator = ServiceFactory.Instance.Resolve<PrizeCharUnlockOrchestrator>();
                // Initialized before the UI state change, so the orchestrator holds the character
                // and next state by the time PRIZE_CHARACTER is requested.
                prizeCharUnlockOrchestrator.Initialize(charId, _nextUiState);
                _uiStateCommand.Execute();
            }
            else
            {
                var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                if (inventoryFacade.UnlockCharater(characterInfo))
                {
                    var prizeCharUnlockOrchestrator = ServiceFactory.Instance.Resolve<PrizeCharUnlockOrchestrator>();
                    prizeCharUnlockOrchestrator.Initialize(charId, _nextUiState);
                    _uiStateCommand.Execute();
                }
            }
        }
    }
}
