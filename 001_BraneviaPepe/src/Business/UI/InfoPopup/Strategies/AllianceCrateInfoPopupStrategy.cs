/*
 * Drives the large info popup for an alliance event crate. SetContext builds the model once and
 * reuses it for later contexts. OnShow sets the layout, enables live alliance updates and fills
 * the score list. It then runs OnSecondaryAction, which selects the player's tier and renders it.
 * Navigation moves the model's index and calls UpdateView, which rebuilds the buttons and header
 * and requests reward info asynchronously. Alliance changes come back through
 * OnPlayerItemAllianceUpdated, and OnHide disables them again.
 */
using System;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies {
    public class AllianceCrateInfoPopupStrategy : InfoPopupStrategy {
        private const string _rewardsHeaderLocKey = "alliance_alliance_crate_header";
        private const string _claimLocText = "alliance_claim_button";
        private AllianceCrateInfoModel _model;

        public AllianceCrateInfoPopupStrategy(LargeInfoPopupViewModel viewModel)
            : base(viewModel) { }

        public override void SetContext(object data) {
            var context = (AllianceCrateInfoPopupContext)data;
            // Returns before touching the model, so any earlier model state stays as it was.
            if(context.PlayerItem == null) {
                UnityEngine.Debug.LogError("[AllianceCrateInfoPopupStrategy::SetContext] 'PlayerItemAllianceEvent' is null!");
                return;
            }
            
            if (_model == null) {
                _model = new AllianceCrateInfoModel();    
            }
            // OnPlayerItemAllianceUpdated is handed to the alliance list only when the model
            // creates that list.
            _model.Setup(context, OnPlayerItemAllianceUpdated);
        }

        public override void OnShow() {
            _viewModel.Layout.Value = EInfoPopupLayout.AllianceCrate;
            _viewModel.EnableAutoPopupExpansion = false;
            _viewModel.SetPopupExpanded(true);

            // Live updates run only while the popup is shown; OnHide turns them off through the
            // model's Reset.
            _model.PlayerAlliances.SetEnabled(true);
            UpdateAllianceMembers();
            
            // Reuses the jump-to-player-tier action to set the initial selection and draw the
            // view.
            OnSecondaryAction();
        }

        public override void OnHide() {
            _model.Reset();
        }

        private void UpdateAllianceMembers() {
            // Scores are listed from highest to lowest. The list is null when no shared event was
            // found, and the loaded flag is set in both cases.
            _viewModel.PlayersScore.Value = _model.SharedItem == null ? null : _model
                .SharedItem.PlayerScores.OrderByDescending(i => i.Score).ToList();
            _viewModel.IsAlliancePlayersLoaded.Value = true;
        }

        private void OnPlayerItemAllianceUpdated() {
            // Recomputes Tier from the fresh alliance data before redrawing, so the buttons
            // reflect the new score.
            _model.Update();
            UpdateAllianceMembers();
            UpdateView();
        }

        private void UpdateView() {
            UpdateSecondaryButtons();

            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            // The header shows the one-based level, so index 0 renders as crate 1.
            _viewModel.HeaderText.Value = string.Format(localizationService.Localize(_rewardsHeaderLocKey), _model.CurrentCrateLevel);
            
            var infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            // The reply arrives later through OnRewardInfoReceived, which may run after further
            // navigation.
            infoButtonFacade.GetRewardInfo(_model.Reward.RewardReference.Id, OnRewardInfoReceived, null);
        }
        
        private void OnRewardInfoReceived(RewardInfoList rewardInfo) {
            // Drops replies for a crate that is no longer selected. For example, if the user steps
            // from crate 1 to crate 2 before crate 1's info returns, that late reply is ignored.
            if(!rewardInfo.RewardId.Equals(_model.Reward.RewardReference.Id, StringComparison.Ordinal))
            {
                return;
            }

            _viewModel.OnRewardInfoReceived(rewardInfo);
        }
        
        private void UpdateSecondaryButtons() {
            // All buttons are cleared first, then only those valid for the event state are turned
            // back on.
            _viewModel.ResetButtons();
            var state = _model.Context.PlayerItem.GetCurrentState();
            if (state == ELiveOpsEventState.Started) {
                _viewModel.EnableGetStarsButton.Value = true;
                _viewModel.PrimaryButtonInteractable.Value = true;
            }
            else if (state == ELiveOpsEventState.Claim) {
                _viewModel.EnableYellowButton.Value = true;
                // In Claim, the claim button works only once the score reaches the first key in
                // Tiers.
                _viewModel.PrimaryButtonInteractable.Value = _model.Tier != null && _model.Tier.CurrentScore >= _model.Tiers[0];
                
                var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                _viewModel.YellowButtonText.Value = localizationService.Localize(_claimLocText).ToUpper();
            }
           
            // Navigation appears only outside Claim, for a known tier that is not the last one.
            _viewModel.EnableNavigationButtons.Value = state != ELiveOpsEventState.Claim && _model.Tier != null && !_model.Tier.IsLastTier;
            if (!_viewModel.EnableNavigationButtons.Value) {
                return;
            }

            _viewModel.EnableUpButton.Value = true;
            _viewModel.UpButtonInteractable.Value = _model.HasNextRewardLevel;
        
            // At the player's own tier the down and jump-back buttons are hidden. Elsewhere, down
            // is shown, and the secondary button returns the selection to the player's tier.
            if (_model.IsPlayerRewardSelected) {
                _viewModel.EnableDownButton.Value = false;
            } else {
                _viewModel.EnableDownButton.Value = true;
                _viewModel.DownButtonInteractable.Value = _model.HasPreviousRewardLevel;
                _viewModel.EnableSecondaryButton.Value = true;
            }
        }
        
        /// <summary>
        /// Clears the reward flags before another crate is selected, so the view waits for the new
        /// reward info.
        /// </summary>
        private void ResetContext() {
            _viewModel.HasNoGuaranteedRewards.Value = false;
            _viewModel.HasNoPossibleRewards.Value = false;
            _viewModel.IsRewardLoaded.Value = false;
        }

        public override void OnNavigationUp() {
            ResetContext();
            // Logs and keeps the current index when already at the top.
            if (!_model.HasNextRewardLevel) {
                UnityEngine.Debug.LogError("[AllianceCrateInfoModel::SelectNextLevel] Has no next level to select!");
                return;
            }

            _model.CurrentRewardIndex++;
            UpdateView();
        }

        public override void OnNavigationDown() {
            ResetContext();
            // The lower bound is the player's tier, not index 0.
            if (!_model.HasPreviousRewardLevel) {
                UnityEngine.Debug.LogError("[AllianceCrateInfoModel::SelectPreviousLevel] Has no previous level to select!");
                return;
            }
            _model.CurrentRewardIndex--;
            UpdateView();
        }
        
        public override void OnPrimaryAction() {
            var state = _model.Context.PlayerItem.GetCurrentState();
            if (state == ELiveOpsEventState.Started) {
                // Started closes the popup layer and switches to the prize battle state. Claim
                // closes it and runs the claim callback on the next frame.
                UIManager.Instance.DisableLayer(1);
                UIManager.Instance.ChangeState("PRIZE_BATTLE");
            } else if (state == ELiveOpsEventState.Claim) {
                UIManager.Instance.DisableLayer(1);
                EventProxy.InvokeNextFrame(_model.Context.ClaimCallback);    
            }
        }

        public override void OnSecondaryAction() {
            ResetContext();
            // Jumps back to the player's current tier, or the first tier when none is known; Level
            // is one-based, e.g. Level 3 selects index 2.
            _model.CurrentRewardIndex = _model.Tier == null ? 0 : UnityEngine.Mathf.Max(0, _model.Tier.Level - 1);
            UpdateView();
        }
    }
}
