/*
 * Drives the gacha screen. On first show it resolves the gacha facade and localization, then
 * builds an assets provider and three spawners (side buttons, wheel, character) parented to the
 * serialized placeholders. Each show subscribes to facade, spawner and inventory events and
 * switches to the facade's current gacha tag. Every switch goes through ChangeGachaModel, which
 * locks the facade, closes or loads the wheel, starts the character load and sets four waiting
 * flags. The animator callbacks and the spawner load events read and clear those flags to decide
 * when to show the character, reveal the spin button and unlock the facade.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Gacha;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.UI.Gacha.Spawners;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Gacha;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Animator = UnityEngine.Animator;


namespace Branevia.Pepe.Business.UI.Gacha
{
    public class GachaViewModel : ViewModel
    {
        [SerializeField] [UsedImplicitly] private Transform _buttonsPlaceHolder;
        [SerializeField] [UsedImplicitly] private Transform _gachaPlaceHolder;
        [SerializeField] [UsedImplicitly] private Transform _spinButtonPlaceHolder;
        [SerializeField] [UsedImplicitly] private Transform _characterPlaceHolder;
        /// <summary>
        /// Passed to both the wheel and the character spawner beside their visible parents.
        /// </summary>
        [SerializeField] [UsedImplicitly] private Transform _hiddenPlaceHolder;

        [SerializeField] [UsedImplicitly] private GameObject _premiumSpinButtonPrefab;
        [SerializeField] [UsedImplicitly] private GameObject _regionalSpinButtonPrefab;


        /// <summary>
        /// Localized once in OnShow and used as a format string, with the formatted remaining time
        /// filling its first placeholder.
        /// </summary>
        public string RefreshMessageKey = "gacha_refresh_timer_dynamic";
        public string RefreshingMessageKey = "gacha_refreshing";

        public PropertyBinding<bool> HideCharacter;
        public PropertyBinding<bool> HideSpinButton;
        public PropertyBinding<string> RefreshMessage;
        public PropertyBinding<bool> GachaReady;
        public PropertyBinding<bool> CharacterReady;
        public PropertyBinding<bool> HasRotation;

        public PropertyBinding<List<GachaSideButtonData>> SideButtons;

        private string _refreshMessage;
        private string _refreshingMessage;
        /// <summary>
        /// Tag of the gacha being shown; null means none. SelectedGacha compares against it to skip
        /// a reselect, and OnLeaveGacha clears it so that OnGachaOutExit loads nothing.
        /// </summary>
        private string _currentGachaTag;

        private GachaFacade _gacha;
        private LocalizationService _localization;

        private GameObject _currentCharacter;
        private IGachaSetupsProvider _gachaSetupsProvider;
        private IGachaAssetsProvider _gachaAssetsProvider;
        private GachaSideButtonSpawner _sideButtonSpawner;
        private GachaWheelSpawner _gachaWheelSpawner;
        private GachaCharacterSpawner _gachaCharacterSpawner;
        /// <summary>
        /// Set when LoadGachaCharacter is called and cleared by OnCharacterReady; while true, the
        /// character is not shown.
        /// </summary>
        private bool _waitingCharacterLoad;
        /// <summary>
        /// Set only when an active wheel is closed for a switch, and cleared in OnGachaOutExit;
        /// while true, OnGachaInFinished ignores its callback.
        /// </summary>
        private bool _waitingGachaOut;
        /// <summary>
        /// While true, OnCharacterReady leaves showing the character to OnGachaInFinished.
        /// </summary>
        private bool _waitingGachaIn;
        /// <summary>
        /// Cleared by OnGachaLoaded; UpdateSpinButtons copies it into HideSpinButton.
        /// </summary>
        private bool _waitingGachaLoad;

        /// <summary>
        /// Setup for the selected tag, used to load the wheel and the character and to choose which
        /// spin button to show.
        /// </summary>
        private GachaImpl _currentGachaImpl;
        private GameObject _premiumSpinButton;
        private GameObject _regionalSpinButton;


        public override void OnShow()
        {
            // One-time setup; later shows reuse the services and spawners created here.
            if (_gacha == null)
            {
                _gacha = ServiceFactory.Instance.Resolve<GachaFacade>();
                _gachaSetupsProvider = _gacha.GetGachaSetupsProvider();
                _localization = ServiceFactory.Instance.Resolve<LocalizationService>();

                var characterInfo = new GachaCharacterObjectInfo
                {
                    LocalScale = new Vector3(1, 1, 1),
                    ObjectParent = _characterPlaceHolder
                };

                _gachaAssetsProvider = new GachaAssetsProvider(characterInfo);

                var toiggle = _buttonsPlaceHolder.gameObject.GetComponent<ToggleGroup>();
                _sideButtonSpawner = new GachaSideButtonSpawner(_gachaAssetsProvider, _gachaSetupsProvider, toiggle);
                _gachaWheelSpawner = new GachaWheelSpawner(_gachaAssetsProvider, _gachaPlaceHolder, _hiddenPlaceHolder);
                _gachaCharacterSpawner = new GachaCharacterSpawner(_gachaAssetsProvider, _characterPlaceHolder, _hiddenPlaceHolder);

                // Preloads the wheel and character only if the facade's current tag maps to a
                // setup.
                _currentGachaImpl = _gacha.GetGachaImplByTag(_gacha.CurrentGachaTag);
                if (_currentGachaImpl != null)
                {
                    _gachaCharacterSpawner.LoadGachaCharacter(_currentGachaImpl);
                    _gachaWheelSpawner.ChangeGacha(_currentGachaImpl);
                    UpdateSpinButtons();
                }

                _refreshMessage = _localization.Localize(RefreshMessageKey);
                _refreshingMessage = _localization.Localize(RefreshingMessageKey);
            }

            base.OnShow();

            // The facade stays locked until OnGachaInFinished unlocks it after the wheel's
            // in-animation.
            _gacha.LockGacha();

            _gacha.OnGachaRotated += RefreshGacha;
            _gacha.OnGachaChanged += OnGachaChanged;
            _gacha.StartGachaRotationTimer();

            SideButtons.Value = _sideButtonSpawner.RefreshButtonsAssets();
            _sideButtonSpawner.OnButtonClick += SelectedGacha;

            _gachaCharacterSpawner.OnCharacterLoaded += OnCharacterReady;
            _gachaWheelSpawner.OnGachaLoaded += OnGachaLoaded;

            MessageRouter.AddListener<InventoryItemsMessage>(InventoryMessage);

            // ChangeGachaModel does not compare against _currentGachaTag, so this runs a full
            // switch even when the tag is unchanged.
            RefreshGacha();
        }

        public void OnDestroy()
        {
            ResetGachaObjects();
        }

        public override void OnHide()
        {
            ResetGachaObjects();
            MessageRouter.RemoveListener<InventoryItemsMessage>(InventoryMessage);
            _gacha.OnGachaRotated -= RefreshGacha;
            _gacha.OnGachaChanged -= OnGachaChanged;
            _gacha.StopGachaRotationTimer();

            _sideButtonSpawner.OnButtonClick -= SelectedGacha;

            _gachaCharacterSpawner.OnCharacterLoaded -= OnCharacterReady;
            _gachaWheelSpawner.OnGachaLoaded -= OnGachaLoaded;
        }

        private void InventoryMessage(InventoryItemsMessage obj)
        {
            // Rebuilds the side buttons only if at least one item is of gacha, region or live-ops
            // event type. An empty Items list makes All true and returns.
            if (obj.Items.All(i => i.Type != EPlayerItemType.Gacha && i.Type != EPlayerItemType.Region &&
                                   i.Type != EPlayerItemType.LiveOpsEvent)) return;
            SideButtons.Value = _sideButtonSpawner.RefreshButtonsAssets();
        }

        private void ResetGachaObjects()
        {
            if (_gacha == null)
                return;

            _waitingCharacterLoad = false;
            _waitingGachaOut = false;
            _waitingGachaIn = false;
            _waitingGachaLoad = false;

            _gachaWheelSpawner.Dispose();
            // Destroyed buttons compare equal to null under Unity's overloaded equality, so
            // UpdateSpinButtons instantiates them again.
            DestroySpinButtons();
            _sideButtonSpawner.Dispose();
            _gachaCharacterSpawner.Dispose();

            _gachaAssetsProvider.UnloadTemporaryAssets();
            // Returning here also leaves _currentGachaTag unchanged.
            if (_currentCharacter == null)
                return;
            _currentCharacter.SetActive(false);
            _currentCharacter = null;

            _currentGachaTag = null;
        }

        private void OnGachaLoaded()
        {
            _waitingGachaLoad = false;
            GachaReady.Value = true;
            HideSpinButton.Value = false;
        }

        /// <summary>
        /// If the new wheel's in-animation is still running, OnGachaInFinished shows the character
        /// instead, once it sees the load is done.
        /// </summary>
        private void OnCharacterReady()
        {
            _waitingCharacterLoad = false;
            if (_waitingGachaIn) return;
            ShowCharacter();
        }

        private void ShowCharacter()
        {
            CharacterReady.Value = true;
            _gachaCharacterSpawner.ShowCharacter();
        }

        public void OnGachaChanged(string newGachaTag)
        {
            SelectedGacha(newGachaTag);
        }


        [UsedImplicitly]
        private void Update()
        {
            // Skips frames before the first show and gacha without rotation.
            if (_gacha == null || !_gacha.CurrentGachaHasRotation) return;

            // Whole seconds are truncated; for example 90.7 s becomes 90. Zero or less shows the
            // refreshing text.
            var remainingTime = (int) _gacha.TimeLeftToNextRotation.TotalSeconds;
            RefreshMessage.Value = remainingTime > 0
                ? string.Format(_refreshMessage, TimeFormat.FormatTime(remainingTime, _localization))
                : _refreshingMessage;
        }

        private void RefreshGacha()
        {
            var newGachaTag = _gacha.CurrentGachaTag;
            ChangeGachaModel(newGachaTag);
        }

        public void OnInfoButtonClick()
        {
            ServiceFactory.Instance.Resolve<InfoButtonFacade>().ShowInfoPopup(_gacha.CurrentGacha);
        }

        /// <summary>
        /// Animator callback at the end of the wheel's in-animation. It is ignored until the old
        /// wheel's out-animation has exited. The character is shown here only if its load has
        /// already finished.
        /// </summary>
        public void OnGachaInFinished(Animator parent, AnimatorStateInfo anim, int layer)
        {
            if (_waitingGachaOut)
                return;

            _gacha.UnlockGacha();
            _waitingGachaIn = false;
            CharacterReady.Value = !_waitingCharacterLoad;
            if (_waitingCharacterLoad) return;
            ShowCharacter();
        }

        public void OnLeaveGacha(Animator parent, AnimatorStateInfo anim, int layer)
        {
            // A null tag means the wheel is already leaving, so a repeated callback does nothing.
            if (_currentGachaTag == null)
                return;

            _waitingGachaLoad = true;
            _currentGachaTag = null;

            _gachaWheelSpawner.CloseCurrentGacha();
            HideSpinButton.Value = true;
        }

        public void OnGachaOutExit(Animator parent, AnimatorStateInfo anim, int layer)
        {
            _waitingGachaOut = false;
            GachaReady.Value = !_waitingGachaLoad;
            // True when the gacha is not ready or the character is loaded. For example, with the
            // wheel loaded and the character still loading this is false.
            CharacterReady.Value = !GachaReady.Value || !_waitingCharacterLoad;
            _gachaCharacterSpawner.HideCharacter();
            // Hides and deactivates the animator's own object through its ViewModel.
            parent.gameObject.GetComponent<ViewModel>().OnHide();
            parent.gameObject.SetActive(false);

            // Loads the next wheel only when ChangeGachaModel chose a tag and OnLeaveGacha has not
            // cleared it since.
            if (_currentGachaTag == null)
                return;

            _gachaWheelSpawner.ChangeGacha(_currentGachaImpl);
            UpdateSpinButtons();
        }

        private void SelectedGacha(string gachaTag)
        {
            if (gachaTag == _currentGachaTag)
                return;

            if (!_gacha.CanChangeGachaSelection())
                return;

            ChangeGachaModel(gachaTag);
        }

        /// <summary>
        /// Three cases. An empty tag only closes the wheel and waits for a load. An active wheel is
        /// closed and all three waits are set; OnGachaOutExit then loads the new wheel. With no
        /// active wheel, the new wheel loads at once, unless the previous tag was empty.
        /// </summary>
        private void ChangeGachaModel(string gachaTag)
        {
            var newId = _gachaSetupsProvider.GetGachaImplByTag(gachaTag);

            _gacha.LockGacha();
            _currentGachaImpl = newId;

            var previousGachaTag = _currentGachaTag;
            _currentGachaTag = gachaTag;

            if (string.IsNullOrEmpty(gachaTag))
            {
                _gachaWheelSpawner.CloseCurrentGacha();
                HideSpinButton.Value = true;

                _waitingGachaOut = false;
                _waitingGachaIn = false;
                _waitingGachaLoad = true;
            }
            else if (_gachaWheelSpawner.HasActiveGacha())
            {
                _gachaWheelSpawner.CloseCurrentGacha();
                HideSpinButton.Value = true;

                _waitingGachaOut = true;
                _waitingGachaIn = true;
                _waitingGachaLoad = true;
            }
            else
            {
                // Coming from no gacha, the facade selection happens now. Wheel and character
                // loading are deferred 0.3 s to LoadFromEmptyGacha, so the character load below is
                // skipped.
                if (string.IsNullOrEmpty(previousGachaTag))
                {
                    _gacha.SelectGacha(gachaTag);
                    EventProxy.InvokeLater(0.3f, LoadFromEmptyGacha, false);
                    return;
                }

                _gachaWheelSpawner.ChangeGacha(newId);
                UpdateSpinButtons();
            }

            _waitingCharacterLoad = true;
            _gachaCharacterSpawner.LoadGachaCharacter(newId);

            _gacha.SelectGacha(gachaTag);
            HasRotation.Value = _gacha.CurrentGachaHasRotation;
            SideButtons.Value = _sideButtonSpawner.RefreshButtonsAssets();
        }

        /// <summary>
        /// Reads _currentGachaImpl when the delay ends, so another switch within the 0.3 s changes
        /// what is loaded.
        /// </summary>
        private void LoadFromEmptyGacha()
        {
            _gachaWheelSpawner.ChangeGacha(_currentGachaImpl);
            UpdateSpinButtons();
            _waitingCharacterLoad = true;
            _gachaCharacterSpawner.LoadGachaCharacter(_currentGachaImpl);
            HasRotation.Value = _gacha.CurrentGachaHasRotation;
            SideButtons.Value = _sideButtonSpawner.RefreshButtonsAssets();
        }

        private void UpdateSpinButtons()
        {
            // Keeps at most one of the two spin buttons active, creating each on first need under
            // the spin button placeholder.
            if (_currentGachaImpl != null)
            {
                if (_currentGachaImpl.IsRegional)
                {
                    if (_regionalSpinButton == null)
                    {
                        _regionalSpinButton = Instantiate(_regionalSpinButtonPrefab, _spinButtonPlaceHolder);
                    }

                    if (!_regionalSpinButton.activeSelf)
                    {
                        _regionalSpinButton.SetActive(true);
                    }

                    if (_premiumSpinButton != null && _premiumSpinButton.activeSelf)
                    {
                        _premiumSpinButton.SetActive(false);
                    }
                }
                else
                {
                    if (_premiumSpinButton == null)
                    {
                        _premiumSpinButton = Instantiate(_premiumSpinButtonPrefab, _spinButtonPlaceHolder);
                    }

                    if (!_premiumSpinButton.activeSelf)
                    {
                        _premiumSpinButton.SetActive(true);
                    }

                    if (_regionalSpinButton != null && _regionalSpinButton.activeSelf)
                    {
                        _regionalSpinButton.SetActive(false);
                    }
                }
            }
            
            // The spin button stays hidden while a wheel load is pending.
            HideSpinButton.Value = _waitingGachaLoad;

            // Raised even when _currentGachaImpl is null.
            MessageRouter.RaiseMessage<UpdateSpinButtonDataMessage>(new UpdateSpinButtonDataMessage());
        }

        private void DestroySpinButtons()
        {
            Destroy(_premiumSpinButton);
            Destroy(_regionalSpinButton);
        }
    }
}
