/*
 * Footer of the character-piece prize screen. On show it reads the orchestrator's character and
 * ticket data into a locked, level-0 state. It then follows CharacterPiecePrizeMessage to move the
 * progress bar and switch to the unlocked state. The footer's in-animation callback starts the
 * orchestrator.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;
using Object = System.Object;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public class PrizeCharacterFooterViewModel : ViewModel
    {
        public PropertyBinding<int> Level;
        public PropertyBinding<int> EvoLevel;
        public PropertyBinding<int> Rarity;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        public PropertyBinding<bool> UpgradeAvailable;
        public PropertyBinding<float> Progress;
        public PropertyBinding<bool> LevelUp;
        public PropertyBinding<bool> Unlocked;
        public PropertyBinding<string> TicketProgress;
        public PropertyBinding<GICharacter> CharacterGameItem;

        private bool _initialized;
        private CharacterDataInfo _character;
        private PrizeCharUnlockOrchestrator _orchestrator;

        /// <summary>
        /// Animator callback; does nothing before OnShow has resolved the orchestrator.
        /// </summary>
        public void FooterInDone(Animator parent, AnimatorStateInfo anim, int layer)
        {
            if (_initialized)
                _orchestrator.Start();
        }

        public override void OnShow()
        {
            Initialize();
            base.OnShow();
            StartAnimation();
            MessageRouter.AddListener<CharacterPiecePrizeMessage>(OnCharacterPiecePrizeMessageReceived);
        }

        private void Initialize()
        {
            if (!_initialized)
            {
                _initialized = true;
                _orchestrator = ServiceFactory.Instance.Resolve<PrizeCharUnlockOrchestrator>();

                UpgradeAvailable.Value = false;
            }
        }

        /// <summary>
        /// Default parameters let OnShow call this directly as well as serve as an animator
        /// callback.
        /// </summary>
        public void StartAnimation(Animator parent = null, AnimatorStateInfo anim = new AnimatorStateInfo(), int layer = 0)
        {
            if (_initialized && _orchestrator.Character != null)
            {
                _character = _orchestrator.Character;
                Rarity.Value = (int) _character.GameItem.Rarity;
                Level.Value = 0;
                EvoLevel.Value = 0;
                LevelUp.Value = false;
                var data = _orchestrator.GetContextData();
                TicketProgress.Value = data.TicketsCurrent + "/" + data.TicketsMax;
                // The cast keeps the fraction; for example, 3 of 10 tickets gives 0.3 instead of
                // integer 0.
                Progress.Value = (float) (data.TicketsCurrent) / data.TicketsMax;
                TazoIndex.Value = new Indexed2DValue((int) _character.GameItem.Rarity, 0);
                Unlocked.Value = false;
                CharacterGameItem.Value = _character.GameItem;
            }
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<CharacterPiecePrizeMessage>(OnCharacterPiecePrizeMessageReceived);
            LevelUp.Value = false;
            base.OnHide();
        }

        /// <summary>
        /// UpdateProgressBar copies the sent progress and counts. TriggerAnims moves to level 1 and
        /// the unlocked tazo column 1, using the _character set in StartAnimation.
        /// </summary>
        private void OnCharacterPiecePrizeMessageReceived(CharacterPiecePrizeMessage obj)
        {
            switch (obj.State)
            {
                case EState.UpdateProgressBar:
                    Progress.Value = obj.Progress;
                    TicketProgress.Value = obj.Data.TicketsCurrent + "/" + obj.Data.TicketsMax;
                    break;

                case EState.TriggerAnims:
                    Level.Value = 1;
                    LevelUp.Value = true;
                    TazoIndex.Value = new Indexed2DValue((int) _character.GameItem.Rarity, 1);
                    Unlocked.Value = true;
                    break;
            }
        }
    }
}
