/*
 * Enables the OK button once the orchestrator's character is unlocked. It rechecks each time
 * CharacterFacade reports an unlock, and OK changes the UI state to the orchestrator's redirect.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public class PrizeCharacterOkViewModel : ViewModel
    {
        public PropertyBinding<bool> OkButtonEnabled;

        public override void OnShow()
        {
            base.OnShow();
            CheckCharacterUnlocked();
            var cFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            cFacade.OnCharacterUnlocked += CheckCharacterUnlocked;
        }

        public override void OnHide()
        {
            var cFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            cFacade.OnCharacterUnlocked -= CheckCharacterUnlocked;
            base.OnHide();
        }

        /// <summary>
        /// The argument is ignored; the state is always read from the orchestrator's character. The
        /// default lets OnShow call this with no argument.
        /// </summary>
        private void CheckCharacterUnlocked(CharacterDataInfo characterDataInfo = null)
        {
            var orchestrator = ServiceFactory.Instance.Resolve<PrizeCharUnlockOrchestrator>();
            var character = orchestrator.Character;
            if (OkButtonEnabled.Value != character.Unlocked)
            {
                OkButtonEnabled.Value = character.Unlocked;
            }
        }

        public void BtnOk()
        {
            var orchestrator = ServiceFactory.Instance.Resolve<PrizeCharUnlockOrchestrator>();
            UIManager.Instance.ChangeState(orchestrator.OkButtonRedirect);
        }
    }
}
