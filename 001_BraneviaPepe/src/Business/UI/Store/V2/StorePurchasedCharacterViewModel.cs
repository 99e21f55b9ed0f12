/*
 * Binds one purchased character's data to UI properties and animates its piece counter from the
 * pre-purchase count up to the new total. SetData swaps the data object, moving event
 * subscriptions from the old instance to the new one and resetting all triggers.
 * StartPiecesCounting then arms the counter that Update advances each frame. Reveal and skip
 * events set the revealed flag that gates the tooltip in OnClick, and a skip also makes the count
 * finish at once. OnHide drops the subscription and the data reference.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Misc.AnimationHelpers;
using Branevia.Util;
using Branevia.Messaging;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store.V2
{
    public class StorePurchasedCharacterViewModel : ViewModel
    {
        public ViewModel.PropertyBinding<GICharacter> CharacterIcon;
        public ViewModel.PropertyBinding<string> CharacterName;
        public ViewModel.PropertyBinding<string> PiecesReceived;
        public ViewModel.PropertyBinding<string> PiecesCounter;
        public ViewModel.PropertyBinding<string> PiecesRequired;
        public ViewModel.PropertyBinding<Color> PiecesColor;
        public ViewModel.PropertyBinding<bool> HasUnlockOrActivateMessage;
        public ViewModel.PropertyBinding<string> ReadyToUnlockOrActivateMessage;
        public ViewModel.PropertyBinding<int> CharacterRarity;
        public ViewModel.PropertyBinding<bool> StartCharacterDescription;
        public ViewModel.PropertyBinding<bool> HasSpecialReveal;
        public ViewModel.PropertyBinding<bool> RevealCharacterTrigger;
        public ViewModel.PropertyBinding<bool> SkipRevealTrigger;

        [UsedImplicitly] [SerializeField] private float _pieceCountDuration = 0.6f;
        [UsedImplicitly] [SerializeField] private Color _defaultPieceTextColor = Color.white;
        [UsedImplicitly] [SerializeField] private Color _highlightPieceTextColor = Color.yellow;

        /// <summary>
        /// Resolved through GetComponent only on first use.
        /// </summary>
        private readonly LazyObject<LookAtUICamera> _lookAtUICamera;

        private StorePurchasedCharacterData _data;

        private bool _isCounting;
        private int _initialCount;
        private int _currentCount;
        private int _maxCount;
        private float _durationCount;
        private bool _skipCount;

        private bool _isRevealed;

        protected StorePurchasedCharacterViewModel()
        {
            _lookAtUICamera = new LazyObject<LookAtUICamera>(GetComponent<LookAtUICamera>);
        }

        public override void SetData(object data)
        {
            base.SetData(data);

            // Unsubscribing the previous data keeps a reused view model from reacting to an
            // earlier purchase's events.
            if (_data != null)
            {
                UnsubscribeFromEvents();
            }

            _data = (StorePurchasedCharacterData) data;
            SubscribeToEvents();

            CharacterIcon.Value = _data.Character;
            CharacterName.Value = _data.CharacterName;
            CharacterRarity.Value = _data.Rarity;
            PiecesReceived.Value = _data.PiecesReceived.ToString();
            // Shows the count before this purchase; e.g. owned 10 and received 4 displays "6".
            PiecesCounter.Value = (_data.PiecesOwned - _data.PiecesReceived).ToString();
            PiecesRequired.Value = _data.PiecesRequiredMessage;
            // Judged on the pre-purchase count; if false here, Update turns it on once the
            // animated count reaches PiecesRequired.
            HasUnlockOrActivateMessage.Value = (_data.PiecesOwned - _data.PiecesReceived) >= (_data.PiecesRequired);
            ReadyToUnlockOrActivateMessage.Value = _data.UnlockOrActivateMessage;
            PiecesColor.Value = HasUnlockOrActivateMessage.Value ? _highlightPieceTextColor : _defaultPieceTextColor;

            HasSpecialReveal.Value = _data.HasSpecialReveal;
            StartCharacterDescription.Value = false;
            RevealCharacterTrigger.Value = false;
            SkipRevealTrigger.Value = false;
            // Clears a pending skip so it cannot cut the next data's count short.
            _skipCount = false;

            _isRevealed = false;
        }

        public override void OnHide()
        {
            base.OnHide();

            if (_data != null)
            {
                UnsubscribeFromEvents();
                _data = null;
            }

            _isRevealed = false;
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!_isCounting)
            {
                return;
            }

            // A skip pushes elapsed time past the duration, so the check below ends counting and
            // snaps to the total in this same frame.
            if (_skipCount)
            {
                _skipCount = false;
                _durationCount = _pieceCountDuration * 2.0f;
            }
            else
            {
                _durationCount += Time.deltaTime;
                // Example: initial 6, max 10, duration 0.6, elapsed 0.3 gives r 0.5, SmoothStep
                // returns 8.0, shown as 8; SmoothStep clamps r above 1.
                float r = _durationCount / _pieceCountDuration;
                _currentCount = (int) Mathf.SmoothStep(_initialCount, _maxCount, r);
            }

            // Sets the exact total, since truncating the eased value can fall short of it.
            if (_durationCount >= _pieceCountDuration)
            {
                _isCounting = false;
                _currentCount = _maxCount;
            }

            PiecesCounter.Value = _currentCount.ToString();

            // Highlights the counter only once, on the first frame the count reaches the required
            // amount.
            if (!HasUnlockOrActivateMessage.Value && _currentCount >= _data.PiecesRequired)
            {
                HasUnlockOrActivateMessage.Value = true;
                PiecesColor.Value = _highlightPieceTextColor;
            }
        }

        public void StartDescription()
        {
            StartCharacterDescription.Value = true;
        }

        public void StartPiecesCounting()
        {
            // Reads the current data, so SetData must have run; calling again restarts the count
            // from the pre-purchase value.
            _initialCount = _data.PiecesOwned - _data.PiecesReceived;
            _currentCount = _initialCount;
            _maxCount = _data.PiecesOwned;

            _durationCount = 0.0f;
            _isCounting = true;
        }

        private void SubscribeToEvents()
        {
            _data.CharacterRevealing += RevealCharacter;
            _data.RevealSkipped += SkipReveal;
        }

        private void UnsubscribeFromEvents()
        {
            _data.CharacterRevealing -= RevealCharacter;
            _data.RevealSkipped -= SkipReveal;
        }

        private void RevealCharacter(object sender, StorePurchasedCharacterRevealingEventArgs e)
        {
            LookAtUICamera lookAtUICamera = _lookAtUICamera.Value;

            if (lookAtUICamera != null)
            {
                // Only set when the component exists; the reveal trigger fires either way.
                lookAtUICamera.ReferenceTransform = e.LookupTransform;
            }

            _isRevealed = true;
            RevealCharacterTrigger.Value = true;
        }

        private void SkipReveal(object sender, System.EventArgs e)
        {
            _isRevealed = true;
            SkipRevealTrigger.Value = true;

            // Update ignores this flag until counting runs, and StartPiecesCounting does not clear
            // it, so a skip before counting makes the count end on its first frame.
            _skipCount = true;
        }

        public void OnClick(RectTransform clickedRect)
        {
            // Clicks before a reveal or skip are ignored.
            if (_isRevealed)
            {
                MessageRouter.RaiseMessage(new ShowRewardTooltipMessage(clickedRect, _data.Character, ETooltipPositionHint.Auto));
            }
        }
    }
}
