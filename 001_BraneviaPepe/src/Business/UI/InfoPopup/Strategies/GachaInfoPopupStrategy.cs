/*
 * Drives the large info popup for a gacha wheel: SetContext stores the gacha, and OnShow fills the
 * shared view model with header, body, rotation countdown, spin price and cost icon, then shows
 * the current reward set. Right and left navigation switch between the current gacha's rewards and
 * those of the gacha returned by GetNextGacha, and each switch first clears timers, arrows and the
 * loaded-reward flag. OnShow subscribes to gacha changes, may start a clock and starts an icon
 * load, and OnHide releases all three, so the two calls must come in pairs. A gacha change or a
 * successful OpenGacha call closes layer 1.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies
{
    public class GachaInfoPopupStrategy : InfoPopupStrategy
    {
        /// <summary>
        /// Resolved on the first OnShow and then kept for later shows.
        /// </summary>
        AssetFacade _assetFacade;
        /// <summary>
        /// Handle of the cost-resource icon; it is unloaded before each new load and on hide, so at
        /// most one is held.
        /// </summary>
        IAssetHandle _assetHandle;

        private const string _onTheWheelNowLocKey = "gacha_info_on_the_wheel";
        private const string _nextRewardsLocKey = "gacha_info_next_rewards";
        private const string _backToCurrentSetLocKey = "info_button_gacha_back_set";
        private const string _onTheWheelInLocKey = "generic_info_button_gacha_wheel_in";

        /// <summary>
        /// Set by SetContext; the as cast leaves null for anything but a GIGacha, so a GIGacha must
        /// be passed before OnShow.
        /// </summary>
        private GIGacha _gacha;
        /// <summary>
        /// Only created when rotation time remains; DisposeClock sets it back to null.
        /// </summary>
        private AutomaticClockHelper _clockHelper;

        public GachaInfoPopupStrategy(LargeInfoPopupViewModel viewModel) : base(viewModel)
        {
        }

        public override void SetContext(object data)
        {
            _gacha = data as GIGacha;
        }

        public override void OnShow()
        {
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            GachaFacade gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();

            if (_assetFacade == null)
            {
                _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            }

            // Paired with the unsubscription in OnHide; until OnHide runs, any gacha change closes
            // the popup layer.
            gachaFacade.OnGachaChanged += OnGachaChanged;

            _viewModel.Layout.Value = EInfoPopupLayout.Gacha;

            _viewModel.SetPopupExpanded(true);
            _viewModel.EnableAutoPopupExpansion = true;

            // The header key comes from the facade's current gacha tag with "_name" appended, not
            // from _gacha.
            _viewModel.HeaderText.Value = localizationService.Localize(gachaFacade.CurrentGachaTag + "_name");

            _viewModel.SetBodyText(_gacha, localizationService, _assetFacade);

            // With zero or negative time left no clock is created and the timer is left as it was.
            if (gachaFacade.TimeLeftToNextRotation.TotalSeconds > 0)
            {
                _clockHelper = new AutomaticClockHelper(_viewModel.Timer, _viewModel.OnTimerEnded);
                _clockHelper.SetRemainingTime((float)gachaFacade.TimeLeftToNextRotation.TotalSeconds);
                _clockHelper.Start();
            }

            _viewModel.IsTimedEvent.Value = gachaFacade.CurrentGachaHasRotation;

            _viewModel.PrimaryButtonInteractable.Value = true;
            _viewModel.EnableSpinGachaButton.Value = true;

            // The icon stays invisible until OnResourceIconLoaded restores the default color.
            _viewModel.ResourceIconColor.Value = Color.clear;
            GIBaseItem costResource = gachaFacade.CostResource;

            // Releases any handle left from an earlier show before a new one is stored.
            UnloadAssetHandle();
            _assetHandle = _assetFacade.LoadIcon(costResource, OnResourceIconLoaded);

            // Every show starts on the current gacha's reward set.
            SetupCurrentGachaView();
        }

        public override void OnHide()
        {
            UnloadAssetHandle();
            DisposeClock();

            ServiceFactory.Instance.Resolve<GachaFacade>().OnGachaChanged -= OnGachaChanged;
        }

        private void OnGachaChanged(string obj)
        {
            // The changed gacha's string is ignored; any change closes the popup layer.
            UIManager.Instance.DisableLayer(1);
        }

        private void DisposeClock()
        {
            if (_clockHelper != null)
            {
                _clockHelper.Dispose();
                _clockHelper = null;
            }
        }

        /// <summary>
        /// Returns the navigation arrows, timers and reward flag to a common base so either view
        /// can turn on only what it needs; it also sets the shake trigger.
        /// </summary>
        private void ResetContext()
        {
            _viewModel.EnableUpperTimer.Value = false;
            _viewModel.EnableLowerTimer.Value = false;

            _viewModel.EnableLeftButton.Value = false;
            _viewModel.EnableRightButton.Value = false;

            _viewModel.IsRewardLoaded.Value = false;
            _viewModel.ShakeRewardsTriggerParameter.Value = true;
        }

        /// <summary>
        /// Shows the current set: the right arrow appears only when the gacha rotates, and the
        /// regional flag comes from the implementation found by mapping _gacha.Id to its tag.
        /// </summary>
        private void SetupCurrentGachaView()
        {
            ResetContext();

            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            GachaFacade gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();

            _viewModel.UpperText.Value = localizationService.Localize(_onTheWheelNowLocKey);
            _viewModel.LowerText.Value = localizationService.Localize(_nextRewardsLocKey);

            _viewModel.EnableLowerTimer.Value = true;
            _viewModel.EnableRightButton.Value = gachaFacade.CurrentGachaHasRotation;
            _viewModel.Price.Value = gachaFacade.CostResourceAmountToSpin.ToString();

            var gachaTag = gachaFacade.GetGachaTagByGachaId(_gacha.Id);
            var impl = gachaFacade.GetGachaImplByTag(gachaTag);

            _viewModel.GachaIsRegional.Value = impl.IsRegional;

            UpdateRewards(_gacha);
        }

        /// <summary>
        /// Shows the next set with the left arrow back and the upper timer on; price and regional
        /// flag are not touched, so they keep the current gacha's values.
        /// </summary>
        private void SetupNextGachaView()
        {
            ResetContext();

            GachaFacade gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            GIGacha gacha = gachaFacade.GetNextGacha();

            _viewModel.EnableLeftButton.Value = true;
            _viewModel.EnableUpperTimer.Value = true;

            _viewModel.LowerText.Value = localizationService.Localize(_backToCurrentSetLocKey);
            _viewModel.UpperText.Value = localizationService.Localize(_onTheWheelInLocKey);

            UpdateRewards(gacha);
        }

        /// <summary>
        /// Reward info arrives asynchronously through the view model's OnRewardInfoReceived
        /// callback, keyed by the gacha's reward reference id.
        /// </summary>
        private void UpdateRewards(GIGacha gacha)
        {
            InfoButtonFacade infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            infoButtonFacade.GetGachaRewardInfo(gacha.RewardReference.Id, _viewModel.OnRewardInfoReceived);
        }

        private void UnloadAssetHandle()
        {
            if (_assetHandle != null)
            {
                _assetHandle.Unload();
                _assetHandle = null;
            }
        }

        /// <summary>
        /// A Texture2D is turned into a sprite by the asset facade; any other asset is cast to
        /// Sprite, which gives null if it is not one.
        /// </summary>
        private void OnResourceIconLoaded(IAssetHandle handle)
        {
            if (handle.Asset is Texture2D)
            {
                _viewModel.ResourceIcon.Value = _assetFacade.CreateSprite(handle);
            }
            else
            {
                _viewModel.ResourceIcon.Value = handle.Asset as Sprite;
            }

            _viewModel.ResourceIconColor.Value = _viewModel.defaultIconColor;
        }

        public override void OnCloseAction()
        {
            // Reports the close as an action that was not completed.
            AnalyticsManager.Instance.TrackInfoButtonEvent(_gacha.Name, "wheel", false, string.Empty);
        }

        public override void OnPrimaryAction()
        {
            // The OpenGacha result is both the analytics flag and the condition for closing layer
            // 1.
            bool success = ServiceFactory.Instance.Resolve<GachaFacade>().OpenGacha();
            AnalyticsManager.Instance.TrackInfoButtonEvent(_gacha.Name, "wheel", success, string.Empty);

            if (success)
            {
                UIManager.Instance.DisableLayer(1);
            }
        }

        public override void OnNavigationRight()
        {
            SetupNextGachaView();
        }

        public override void OnNavigationLeft()
        {
            SetupCurrentGachaView();
        }
    }
}
