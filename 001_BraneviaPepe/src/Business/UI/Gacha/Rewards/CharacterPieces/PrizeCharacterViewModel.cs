/*
 * Displays the selected collection character's model and level label on the prize screen and
 * animates it when reward messages arrive. OnShow builds the model through the unlock character
 * factory and subscribes to piece-prize, level-up, rank-up and selection-change messages, and
 * OnHide frees the model and unsubscribes. Models load through a callback, so only the handle from
 * the latest LoadCharacter is kept, and callbacks for older handles free their instance. Level-up
 * and rank-up messages trigger an animation on this view when a model exists; otherwise the
 * matching end message is raised at once.
 */
extern alias JetBrainsAnnotations;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Misc;
using Frictionless;
using JetBrainsAnnotations::JetBrains.Annotations;
using Branevia.Pepe.Common.Util;
using UnityEngine;


namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public class PrizeCharacterViewModel : ViewModel
    {
        private ICharacterInstanceHandle _charInstanceHandle;
        private ICharacterObjectFactory<Transform> _characterFactory;
        private LocalizationService _localeService;
        private string _currentCharId;

        [SerializeField]
        [UsedImplicitly]
        private Transform _rootObject;

        public PropertyBinding<bool> Unlocked;
        /// <summary>
        /// False while a model is loading; only the callback for the current handle sets it true.
        /// </summary>
        public PropertyBinding<bool> CharacterReady;
        public PropertyBinding<string> CharacterLevel;
        public Transform TargetRankUpStarPosition;

        public AnimateCharacterMaterial AnimateCharacterMaterialReference;

        private bool _initialized;
        /// <summary>
        /// Guards the four subscriptions, so repeated OnShow calls add no duplicates and OnHide
        /// removes them once.
        /// </summary>
        private bool _listening;

        public override void OnShow()
        {
            Initialize();
            base.OnShow();
            // Reset before loading, so the view reports not-ready until OnCharacterLoaded runs for
            // the new handle.
            CharacterReady.Value = false;
            CharacterDataInfo selecedCharacterInfo = ServiceFactory.Instance
                                                                   .Resolve<CollectionFacade>()
                                                                   .GetSelectedCharacterInfo();
            if (selecedCharacterInfo != null) {
                LoadCharacter(selecedCharacterInfo);
                UpdateCharacterLevelLabel(selecedCharacterInfo.Level);
            }

            if (!_listening) {
                _listening = true;
                MessageRouter.AddListener<CharacterPiecePrizeMessage>(OnCharacterPiecePrizeMessageReceived);
                MessageRouter.AddListener<CharacterLevelUpMessage>(OnCharacterLevelUpMessageReceived);
                MessageRouter.AddListener<CharacterRankUpMessage>(OnCharacterRankUpMessageReceived);
                MessageRouter.AddListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);
            }
        }
        private void Initialize()
        {
            if (!_initialized) {
                _initialized = true;
                _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
                _characterFactory = ServiceFactory.Instance.Resolve<CharacterObjectFactoryUnlock>();
            }
        }

        private void OnCollectionSelectedCharacterChanged(CollectionSelectedCharacterChanged obj)
        {
            CharacterDataInfo charInfo = ServiceFactory.Instance
                                                       .Resolve<CollectionFacade>()
                                                       .GetSelectedCharacterInfo();

            if (charInfo == null) return;
            // Only a different character rebuilds the model; the level label is not updated here.
            if (!string.Equals(_currentCharId, charInfo.GameItem.Id)) {
                CharacterReady.Value = false;
                LoadCharacter(charInfo);
            }
        }

        private void LoadCharacter(CharacterDataInfo charData)
        {
            // The previous instance is freed before a new one is built, so at most one handle is
            // held.
            ClearCharacterInstance();

            bool isUnlocked = charData.PlayerItem != null;
            // The skin follows the evolution level when a player item exists, and uses index 0
            // otherwise.
            int skinIndex = charData.GameItem.RetrieveSkinIndex(isUnlocked ? charData.PlayerItem.EvolutionLevel : 0);

            Unlocked.Value = charData.Unlocked;
            _currentCharId = charData.GameItem.Id;
            _charInstanceHandle = _characterFactory.BuildCharacter(charData.GameItem.Id,
                                                                      OnCharacterLoaded,
                                                                      _rootObject,
                                                                      _characterFactory.UILayer,
                                                                      skinIndex);
        }

        private void OnCharacterLoaded(ICharacterInstanceHandle instanceHandle)
        {
            // A callback for a handle that was replaced or cleared before loading finished frees
            // its own instance, so an outdated model never takes the current one's place.
            if (!ReferenceEquals(instanceHandle, _charInstanceHandle)) {
                instanceHandle.Free();
                return;
            }

            AnimateCharacterMaterialReference.CharacterHolder = _charInstanceHandle.Instance.transform;
            CharacterReady.Value = true;
        }

        public override void OnHide()
        {
            _currentCharId = string.Empty;
            ClearCharacterInstance();
            if (_listening) {
                _listening = false;
                MessageRouter.RemoveListener<CharacterPiecePrizeMessage>(OnCharacterPiecePrizeMessageReceived);
                MessageRouter.RemoveListener<CharacterLevelUpMessage>(OnCharacterLevelUpMessageReceived);
                MessageRouter.RemoveListener<CharacterRankUpMessage>(OnCharacterRankUpMessageReceived);
                MessageRouter.RemoveListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);
            }

            base.OnHide();
        }

        private void ClearCharacterInstance()
        {
            if (_charInstanceHandle != null) {
                _charInstanceHandle.Free();
                _charInstanceHandle = null;
            }
        }

        private void UpdateCharacterLevelLabel(int characterLevel)
        {
            string fullLabelLocalization = _localeService.Localize("ui_text_char_stat_screen_level");
            // The localized template carries a "<x>" placeholder that is replaced by the level,
            // e.g. level 7 puts "7" in its place.
            CharacterLevel.Value = fullLabelLocalization.Replace("<x>", characterLevel.ToString());
        }

        private void OnCharacterPiecePrizeMessageReceived(CharacterPiecePrizeMessage obj)
        {
            // Only the Enter of TriggerAnims, raised once per unlock sequence, marks the character
            // unlocked; Update messages are ignored.
            if (obj.State == EState.TriggerAnims && obj.Status == EStatus.Enter) {
                Unlocked.Value = true;
                RunUnlockAnimation();
            }
        }

        private void OnCharacterLevelUpMessageReceived(CharacterLevelUpMessage msg)
        {
            UpdateCharacterLevelLabel(msg.NextLevel);

            // RunUnlockAnimation also fires the model's unlock trigger. Without a model, the end
            // message is raised straight away.
            if (RunUnlockAnimation()) {
                GetComponent<Animator>().SetTrigger("level_up");
            }
            else {
                CharacterLevelUpAnimationEnded();
            }
        }

        private void OnCharacterRankUpMessageReceived(CharacterRankUpMessage msg)
        {
            if (TargetRankUpStarPosition != null) {
                // The star target moves to the cached position for the next quality, e.g. quality
                // 2 looks up "stats_star_3".
                TargetRankUpStarPosition.position = PositionReferenceCache.Instance.Get("stats_star_" + (msg.Character.Quality + 1));
            }

            if (RunUnlockAnimation()) {
                GetComponent<Animator>().SetTrigger("rank_up");
            }
            else {
                CharacterRankUpAnimationEnded();
            }
        }

        private bool RunUnlockAnimation()
        {
            // Returns false only when no model handle exists; a handle without an Animator still
            // counts as started.
            if (_charInstanceHandle == null) {
                return false;
            }

            if (_charInstanceHandle.Animator != null) {
                _charInstanceHandle.Animator.SetTrigger("unlock");
            }

            return true;
        }

        /// <summary>
        /// Public, and also called directly when no model exists, so the level-up end message is
        /// raised either way.
        /// </summary>
        public void CharacterLevelUpAnimationEnded()
        {
            MessageRouter.RaiseMessage(new CharacterLevelUpAnimationEnded());
        }

        /// <summary>
        /// Public, and also called directly when no model exists, so the rank-up end message is
        /// raised either way.
        /// </summary>
        public void CharacterRankUpAnimationEnded()
        {
            MessageRouter.RaiseMessage(new CharacterRankUpAnimationEnded());
        }
    }
}
