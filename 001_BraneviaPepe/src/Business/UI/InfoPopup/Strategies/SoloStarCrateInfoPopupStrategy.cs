/*
 * Shows the tiers of a solo star crate in the large info popup and lets the player step through
 * them. _targetTierIndex is the tier on display: it starts at the current tier, up and down move
 * it by one within 0 to _lastTierIndex, and the secondary action jumps back to the current tier.
 * Each move reruns UpdateDynamicLayoutAndInfo, which recomputes button states, header and icon
 * path, restarts the reset clock and requests that tier's rewards. When the clock ends the facade
 * refetches the info; its start event restarts the clock and its success event swaps in the new
 * info and redraws. OnShow creates the clock and subscribes, and OnHide reverses both.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies
{
    public class SoloStarCrateInfoPopupStrategy : InfoPopupStrategy
    {
        private int _targetTierIndex;

        /// <summary>
        /// Each service is resolved on its first Value read rather than in the constructor.
        /// </summary>
        private readonly LazyObject<AssetFacade> _assetFacade;
        private readonly LazyObject<InfoButtonFacade> _infoButtonFacade;
        private readonly LazyObject<SoloStarCrateFacade> _soloStarCrateFacade;
        private readonly LazyObject<LocalizationService> _localizationService;

        private const string _bodyTextLocKey = "solo_star_crate_info_popup_description";
        private const string _infoButtonSoloCrateHeader = "info_button_solo_crate_header";

        private SoloStarCrateClock _soloStarCrateClock;
        private SoloStarCrateInfo _soloStarCrateInfo;

        public SoloStarCrateInfoPopupStrategy(LargeInfoPopupViewModel largeInfoPopupViewModel) : base(largeInfoPopupViewModel)
        {
            _assetFacade = new LazyObject<AssetFacade>(ServiceFactory.Instance.Resolve<AssetFacade>);
            _infoButtonFacade = new LazyObject<InfoButtonFacade>(ServiceFactory.Instance.Resolve<InfoButtonFacade>);
            _soloStarCrateFacade = new LazyObject<SoloStarCrateFacade>(ServiceFactory.Instance.Resolve<SoloStarCrateFacade>);
            _localizationService = new LazyObject<LocalizationService>(ServiceFactory.Instance.Resolve<LocalizationService>);
        }

        /// <summary>
        /// Read from the info on each access, so it follows info replaced after a refresh.
        /// </summary>
        private int _currentTierIndex => _soloStarCrateInfo.GetCurrentCrateTierIndex();
        /// <summary>
        /// Max with 0 keeps the index at 0 for an empty list; with 3 tiers it is 2.
        /// </summary>
        private int _lastTierIndex => Mathf.Max(_soloStarCrateInfo.AvailableSoloStarCrateTiers.Count - 1, 0);

        private SoloStarCrateTier _targetTier => _soloStarCrateInfo.AvailableSoloStarCrateTiers[_targetTierIndex];

        public override void SetContext(object data)
        {
            _soloStarCrateInfo = data as SoloStarCrateInfo;

            // Only logs; the field stays null and later reads of the info depend on it.
            if (_soloStarCrateInfo == null)
            {
                Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls("data is not a valid {0}"), nameof(SoloStarCrateInfo));
            }
        }

        public override void OnShow()
        {
            _soloStarCrateFacade.Value.OnGetSoloStarCrateInfoStart += OnGetSoloStarCrateInfoStart;
            _soloStarCrateFacade.Value.OnGetSoloStarCrateInfoSucess += OnGetSoloStarCrateInfoSuccess;

            // A new clock for each show; OnHide disposes and nulls it, so OnHide must follow
            // OnShow.
            _soloStarCrateClock = new SoloStarCrateClock();

            // The target index must be set before the dynamic layout, which reads it.
            SetCurrentTierAsTargetIndex();
            SetupStaticLayout();
            UpdateDynamicLayoutAndInfo();
        }

        public override void OnHide()
        {
            _soloStarCrateFacade.Value.OnGetSoloStarCrateInfoStart -= OnGetSoloStarCrateInfoStart;
            _soloStarCrateFacade.Value.OnGetSoloStarCrateInfoSucess -= OnGetSoloStarCrateInfoSuccess;

            _soloStarCrateClock.DisposeClock();
            _soloStarCrateClock = null;
        }

        public override void OnPrimaryAction()
        {
            UIManager.Instance.DisableLayer(1);
            UIManager.Instance.ChangeState("PRIZE_BATTLE");
        }

        public override void OnSecondaryAction()
        {
            SetCurrentTierAsTargetIndex();
            UpdateDynamicLayoutAndInfo();
        }

        public override void OnNavigationUp()
        {
            // With last index 2 and target 2, the increment gives 3 and Min brings it back to 2.
            _targetTierIndex++;
            _targetTierIndex = Mathf.Min(_lastTierIndex, _targetTierIndex);

            UpdateDynamicLayoutAndInfo();
        }

        public override void OnNavigationDown()
        {
            // At target 0 the decrement gives -1 and Max brings it back to 0.
            _targetTierIndex--;
            _targetTierIndex = Mathf.Max(0, _targetTierIndex);

            UpdateDynamicLayoutAndInfo();
        }

        private void SetupStaticLayout()
        {
            _viewModel.Layout.Value = EInfoPopupLayout.SoloStarCrate;
            _viewModel.HasBodyText.Value = true;
            _viewModel.HasBodyImage.Value = true;

            _viewModel.EnableNavigationButtons.Value = true;
            _viewModel.EnableDownButton.Value = true;
            _viewModel.EnableUpButton.Value = true;
            _viewModel.EnableBattleButton.Value = true;

            _viewModel.IsTimedEvent.Value = true;
            _viewModel.EnableAutoPopupExpansion = false;
            _viewModel.SetPopupExpanded(true);
        }

        private void UpdateDynamicLayoutAndInfo()
        {
            // Arrows are disabled at either end, the back-to-current button shows only when off
            // the current tier, and the next-tier text is hidden on the last tier.
            _viewModel.DownButtonInteractable.Value = _targetTierIndex > 0;
            _viewModel.UpButtonInteractable.Value = _targetTierIndex < _lastTierIndex;
            _viewModel.EnableSecondaryButton.Value = _targetTierIndex != _currentTierIndex;
            _viewModel.EnableNextText.Value = _targetTierIndex != _lastTierIndex;

            // The header shows a 1-based tier number, so index 0 is formatted as 1.
            _viewModel.HeaderText.Value = string.Format(_localizationService.Value.Localize(_infoButtonSoloCrateHeader), _targetTierIndex + 1);
            _viewModel.BodyText.Value = _bodyTextLocKey;
            _viewModel.BodyImageType.Value = EInfoPopupImageType.BundleRawImage;
            _viewModel.BodyImagePath.Value = _assetFacade.Value.GetAssetUnityPath(_targetTier.IconAssetId);

            SetResetTimeAndStart();
            SetRewards();
        }

        private void SetRewards()
        {
            // Tiers without a reward id make no request, so no new reward info is sent for them.
            if (string.IsNullOrEmpty(_targetTier.RewardId))
            {
                return;
            }

            _infoButtonFacade.Value.GetRewardInfo(_targetTier.RewardId, _viewModel.OnRewardInfoReceived);
        }

        private void SetCurrentTierAsTargetIndex()
        {
            _targetTierIndex = _currentTierIndex;
        }

        private void SetResetTimeAndStart()
        {
            _soloStarCrateClock.SetResetTimeAndStart(_viewModel.Timer, OnTimerEnded);
        }

        private void OnTimerEnded()
        {
            // Refetches the crate info once the reset time is reached.
            _soloStarCrateFacade.Value.GetSoloStarCrateInfo();
        }

        private void OnGetSoloStarCrateInfoSuccess()
        {
            // The target index is kept, so after a refresh the same index is shown from the new
            // tier list.
            _soloStarCrateInfo = _soloStarCrateFacade.Value.CurrentSoloStarCrateInfo;
            UpdateDynamicLayoutAndInfo();
        }

        private void OnGetSoloStarCrateInfoStart()
        {
            SetResetTimeAndStart();
        }
    }
}
