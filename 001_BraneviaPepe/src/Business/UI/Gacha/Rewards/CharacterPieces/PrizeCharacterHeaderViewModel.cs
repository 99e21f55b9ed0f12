/*
 * Header of the character-piece prize screen. It shows the localized name of the orchestrator's
 * character, and on the TriggerAnims enter message it marks the unlocked quality index.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public class PrizeCharacterHeaderViewModel : ViewModel
    {
        public PropertyBinding<string> Name;
        public PropertyBinding<int> UnlockedQualityIndex;
        public PropertyBinding<int> QualityIndex;

        private bool _initialized;
        private CharacterDataInfo _character;
        private PrizeCharUnlockOrchestrator _orchestrator;
        private LocalizationService _locale;

        /// <summary>
        /// -1 is the no-quality value for both indexes.
        /// </summary>
        private void ResetQuality()
        {
            UnlockedQualityIndex.Value = -1;
            QualityIndex.Value = -1;
        }

        public override void OnShow()
        {
            base.OnShow();
            // Resolves the orchestrator and locale before they are used below.
            Initialize();

            if (_orchestrator.Character != null)
            {
                _character = _orchestrator.Character;
                // The localization key is the item name with "_name" appended.
                Name.Value = _locale.Localize(_character.GameItem.Name + "_name");
                ResetQuality();
            }

            MessageRouter.AddListener<CharacterPiecePrizeMessage>(OnCharacterPiecePrizeMessageReceived);
        }

        private void Initialize()
        {
            if (!_initialized)
            {
                _initialized = true;
                _orchestrator = ServiceFactory.Instance.Resolve<PrizeCharUnlockOrchestrator>();
                _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
                Name.Value = string.Empty;
                ResetQuality();
            }
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<CharacterPiecePrizeMessage>(OnCharacterPiecePrizeMessageReceived);
            base.OnHide();
        }

        private void OnCharacterPiecePrizeMessageReceived(CharacterPiecePrizeMessage obj)
        {
            if (obj.State == EState.TriggerAnims && obj.Status == EStatus.Enter)
            {
                // TargetQuality is taken as 1-based; for example, 3 gives index 2.
                UnlockedQualityIndex.Value = obj.Data.TargetQuality - 1;
            }
        }
    }
}
