/*
 * Fills the large info popup for a matchmaking entry's crate and uses its primary button to pick a
 * raid target. SetContext stores the entry; OnShow sets header, body, a fixed time label and an
 * attack button from the entry's crate, starts an icon load whose callback sets the body sprite,
 * and asks the info-button facade for the crate's rewards. OnHide does nothing, so the crate
 * handle is kept between shows and freed only when a newer icon arrives.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies
{
    public class MatchmakingInfoPopupStrategy : InfoPopupStrategy
    {
        private MatchmakingEntry _entry;
        /// <summary>
        /// Handle of the last loaded crate icon; its instance is freed when a newer one replaces
        /// it.
        /// </summary>
        private IAssetHandle _crateInstanceHandle;

        public MatchmakingInfoPopupStrategy(LargeInfoPopupViewModel viewModel) : base(viewModel)
        {
        }

        public override void SetContext(object data)
        {
            _entry = data as MatchmakingEntry;
        }

        public override void OnShow()
        {
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            _viewModel.EnableAutoPopupExpansion = true;

            GICrate crate = _entry.Crate;

            _viewModel.HeaderText.Value = localizationService.Localize(crate.Name).ToUpper();
            _viewModel.SetBodyText(crate, localizationService, assetFacade);

            // Clearing the image first keeps an earlier crate's sprite from showing while the icon
            // loads.
            _viewModel.BodyImage.Value = null;
            _viewModel.HasBodyImage.Value = true;
            _viewModel.IsSpriteBodyImage.Value = true;
            _viewModel.BodyImageType.Value = EInfoPopupImageType.Sprite;
            assetFacade.GetAssetFromAssetMapByType(crate.Name, crate.AssetsMap, OnCrateLoaded, EAssetType.Icon);

            _viewModel.EnableYellowButton.Value = true;
            _viewModel.YellowButtonText.Value = localizationService.Localize("ui_text_battle_select_attack").ToUpper();

            _viewModel.PrimaryButtonInteractable.Value = true;

            _viewModel.IsTimedEvent.Value = true;
            _viewModel.TimeLimitLabel.Value = localizationService.Localize("info_button_opening");

            _viewModel.Layout.Value = EInfoPopupLayout.Simple;

            var infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            infoButtonFacade.GetRewardInfo(crate.RewardReference.Id, _viewModel.OnRewardInfoReceived);

            // The time to open is formatted once here, so the text does not count down while the
            // popup stays open.
            _viewModel.Timer.Value = TimeFormat.FormatTime(_entry.TimeToOpen, localizationService);
        }

        public override void OnHide()
        {
        }

        private void OnCrateLoaded(IAssetHandle obj)
        {
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();

            // Frees the earlier instance before the new handle is stored, so at most one is kept.
            if (_crateInstanceHandle != null)
            {
                assetFacade.FreeInstance(_crateInstanceHandle.Asset);
            }

            _crateInstanceHandle = obj;

            Sprite sprite = assetFacade.GetSpriteFromAssetHandle(obj);
            // The sprite goes through SafeLoadCrateSprite before it reaches the view model.
            _viewModel.BodyImage.Value = assetFacade.SafeLoadCrateSprite(sprite);
        }

        public override void OnCloseAction()
        {
            AnalyticsManager.Instance.TrackInfoButtonEvent(_entry.Crate.Name, "matchmaking", false, string.Empty);
        }

        public override void OnPrimaryAction()
        {
            MatchMakingFacade matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();

            // The result is recorded in analytics; only when it is true does the popup close and
            // the UI switch to the SET_ATTACKERS state with the gold army effect off.
            bool foundAttackers = matchMakingFacade.SelectRaidTarget(_entry);

            AnalyticsManager.Instance.TrackInfoButtonEvent(_entry.Crate.Name, "matchmaking", foundAttackers, string.Empty);

            if (foundAttackers)
            {
                bool hasGoldArmySpecEffect = false;
                UIManager.Instance.DisableLayer(1);
                UIManager.Instance.ChangeState("SET_ATTACKERS", false, hasGoldArmySpecEffect);
            }
        }
    }
}
