/*
 * Shows one character-piece prize from a gacha reward. SetData stores the item drop, and OnShow
 * resolves services and fills the bindings from the character that matches the drop.
 * OnStartPiecesValueFlow then counts the piece total up by the prize amount. The counter starts at
 * the total before the prize and switches to the highlight colour once it reaches the unlock or
 * quality-upgrade limit.
 */
extern alias JetBrainsAnnotations;
using System.Collections;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using JetBrainsAnnotations::JetBrains.Annotations;
using TeamUtility.IO;
using UnityEngine;


namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public class PrizeCharacterPieceViewModel : ViewModel
    {
        public PropertyBinding<Color> PictureColor;
        public PropertyBinding<Color> PiecesTextColor;
        public PropertyBinding<Sprite> AnyCharacterPicture;
        public PropertyBinding<bool> Unlocked;
        public PropertyBinding<bool> Special;
        public PropertyBinding<int> Rarity;
        public PropertyBinding<int> EvoLevel;
        public PropertyBinding<Pepe.Common.MVVM.Bindings.CommonData.Indexed2DValue> TazoIndex;
        public PropertyBinding<int> PrizeAmount;
        public PropertyBinding<string> PrizeName;
        public PropertyBinding<int> Pieces;
        public PropertyBinding<string> PiecesLimit;
        public PropertyBinding<GICharacter> CharacterGameItem;

        /// <summary>
        /// Pieces needed for the next step: to upgrade quality when the character is unlocked, to
        /// unlock it otherwise. A negative value is shown as the rank-max text.
        /// </summary>
        private int _piecesLimitValue;

        private CharacterFacade _characterFacade;
        private LocalizationService _locale;

        private GIItemDropEntity _itemDrop;
        private readonly Color _defaultColor = new Color(.0f, .5f, .0f);
        private readonly Color _disabledColor = new Color(1.0f, .5f, .0f);
        private readonly Color _defaultPieceTextColor = Color.white;

        [SerializeField]
        [Range(0f, 2f)]
        [Tooltip("How long the value spin animation will be played?")]
        private float _flowDuration = 0.6f;

        [SerializeField]
        private Color _highlightPieceTextColor = Color.yellow;

        [SerializeField]
        private string _charScreenRankMax = "char_screen_rank_max";

        private bool _initialized;

        public override void SetData(object obj)
        {
            // A null or non-drop object leaves _itemDrop null, so OnShow stops right after
            // resolving services.
            _itemDrop = obj as GIItemDropEntity;
        }

        public void OnStartPiecesValueFlow()
        {
            // Services are only resolved by OnShow, so a call before it does nothing.
            if (_initialized) {
                StartCoroutine(IncrementPiecesValueOverTime());
            }
        }

        private IEnumerator IncrementPiecesValueOverTime()
        {
            // The flow time is split evenly across the prize pieces, e.g. 0.6 s over 3 pieces
            // gives a 0.2 s pause before each step.
            float stepDuration = _flowDuration / _itemDrop.Amount;
            var pauseDuration = new WaitForSeconds(stepDuration);
            int newValue = Pieces.Value + _itemDrop.Amount;
            // Counts from one above the shown value up to the new total, so with an Amount of 0
            // the loop body never runs.
            for (int curValue = Pieces.Value + 1; curValue <= newValue; ++curValue) {
                yield return pauseDuration;
                Pieces.Value = curValue;
                // Exact equality turns the text at the step that reaches the limit, e.g. counting
                // from 9 with a limit of 10 it changes colour at 10.
                if (curValue == _piecesLimitValue) {
                    PiecesTextColor.Value = _highlightPieceTextColor;
                }
            }
        }

        public override void OnShow()
        {
            Initialize();
            base.OnShow();

            if (_itemDrop == null) {
                return;
            }

            // The character is used without a null check, so the drop's ItemId must map to a
            // known character piece.
            CharacterDataInfo character = _characterFacade.GetCharacterByCharPieceId(_itemDrop.ItemId);

            PrizeAmount.Value = _itemDrop.Amount;
            Special.Value = _itemDrop.IsSpecialDrop;
            // The localization key is the game item name with "_name" appended.
            PrizeName.Value = _locale.Localize(character.GameItem.Name + "_name");
            Rarity.Value = (int) character.GameItem.Rarity;
            EvoLevel.Value = character.Unlocked ? character.PlayerItem.EvolutionLevel : 0;
            TazoIndex.Value = ServiceFactory.Instance
                                            .Resolve<CharacterFacade>()
                                            .GetTazoIndex(character, 0);
            Unlocked.Value = character.Unlocked;
            PictureColor.Value = character.Unlocked ? _defaultColor : _disabledColor;
            // character.Pieces already includes this prize, so the counter starts at the old total
            // and IncrementPiecesValueOverTime adds the prize back, e.g. 12 owned after winning 3
            // starts at 9.
            Pieces.Value = character.Pieces - _itemDrop.Amount;
            _piecesLimitValue = character.Unlocked ? character.PiecesToUpgradeQuality() : character.PiecesToUnlock();
            PiecesLimit.Value = _piecesLimitValue < 0 ? _locale.GetLocalizedString(_charScreenRankMax) : _piecesLimitValue.ToString();
            // If the old total already meets the limit, the text starts highlighted.
            PiecesTextColor.Value = Pieces.Value >= _piecesLimitValue ? _highlightPieceTextColor : _defaultPieceTextColor;
            CharacterGameItem.Value = character.GameItem;
        }

        private void Initialize()
        {
            // Services are resolved once and reused on later shows.
            if (!_initialized) {
                _initialized = true;
                _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
                _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            }
        }
    }
}
