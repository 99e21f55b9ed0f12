/*
 * Drives the league promotion popup. A LeaguePromotionMessage received after UI initialisation
 * stores the league id, image and last-popup flag. When the message marks a new maximum league, it
 * also stores the first reward's id and its guaranteed and possible drops. Animation callbacks do
 * the rest: OnPopupAnimationIn publishes HasRewards, OnIdleAnimationStart starts the confirm
 * animation only when there is nothing to claim, and OnConfirmPressed either claims the reward on
 * the next frame or closes at once. Closing makes the queue service ignore its next trigger and
 * disables the popup layer. OnHide then either changes to LEADERBOARDS (last popup, tutorial
 * completed) or asks the queue to run its next entry.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Leaderboards.Promotions
{
    public class LeaguePromotionViewModel : BaseLeagueChangingViewModel
    {
        private string _leagueId;
        private string _rewardId;
        /// <summary>
        /// Taken from the message; in OnHide, true means a possible switch to LEADERBOARDS instead
        /// of resuming the queue.
        /// </summary>
        private bool _isLastPopup;
        private readonly List<RewardDrop> _rewardDrops = new List<RewardDrop>();
        /// <summary>
        /// True only when the message marks a new maximum league; it decides whether a reward is
        /// claimed, the reward list is filled and the idle callback skips the confirm animation.
        /// </summary>
        private bool _hasRewards;

        public PropertyBinding<Texture2D> LeagueImage;

        public PropertyBinding<IEnumerable<RewardDrop>> RewardsListBinding;

        public PropertyBinding<bool> TriggerOutConfirmAnimation;

        public PropertyBinding<bool> TriggerInConfirmAnimation;

        public PropertyBinding<bool> HasRewards;

        private TutorialFacade _tutorialFacade;

        public override void OnUiInitialized()
        {
            MessageRouter.AddListener<LeaguePromotionMessage>(OnLeaguePromotion);
        }

        public override void OnShow()
        {
            base.OnShow();

            // Resolved on each show and read in OnHide, whose null check covers a hide with no
            // show before it.
            _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
        }

        public override void OnHide()
        {
            base.OnHide();

            // Resets the confirm button's triggers so the next show starts from the idle state and can set them again.
            TriggerOutConfirmAnimation.Value = false;
            TriggerInConfirmAnimation.Value = false;

            if (_isLastPopup)
            {
                bool hasTutorialCompleted = _tutorialFacade != null && _tutorialFacade.IsTutorialCompleted();
                // An unfinished tutorial on the last popup leaves the UI state as it is and does
                // not resume the queue either.
                if (hasTutorialCompleted)
                {
                    UIManager.Instance.ChangeState("LEADERBOARDS");
                }
            }
            else
            {
                ServiceFactory.Instance.Resolve<QueueService>().TryExecute();
            }

            HasRewards.Value = false;
        }

        public void OnConfirmPressed()
        {
            TriggerOutConfirmAnimation.Value = true;

            if (_hasRewards)
            {
                // Runs one frame after the out-animation trigger is set; ClosePopup is handed to
                // the claim call as its callback instead of being called here.
                Branevia.Util.EventProxy.InvokeNextFrame(ClaimPomotionReward);
            }
            else
            {
                ClosePopup();
            }
        }

        private void ClaimPomotionReward()
        {
            ServiceFactory.Instance.Resolve<LeaderboardFacade>().ClaimPromotionReward(_leagueId, _rewardId, ClosePopup);
        }

        private void ClosePopup()
        {
            // Sets the queue to skip its next trigger, then disables the popup layer.
            ServiceFactory.Instance.Resolve<QueueService>().IgnoreNextTrigger();
            UIManager.Instance.DisableLayer((int) eLayers.POPUP);
        }

        public void OnIdleAnimationStart()
        {
            if (_hasRewards == false)
            {
                TriggerInConfirmAnimation.Value = true;
            }
        }

        public void OnPopupAnimationIn()
        {
            HasRewards.Value = _hasRewards;
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<LeaguePromotionMessage>(OnLeaguePromotion);
        }

        private void OnLeaguePromotion(LeaguePromotionMessage message)
        {
            // Set first because the reward id just below is read only when this flag is true.
            _hasRewards = message.IsNewMaxLeague;

            LoadAssets(message.Info);

            _leagueId = message.Info.LeagueId;
            // Read only when rewards will be shown, since only then is a reward entry needed.
            _rewardId = _hasRewards ? message.Rewards.Rewards[0].Reward.Id : null;
            LeagueImage.Value = message.LeagueImage;
            
            _isLastPopup = message.IsLastPromotion;

            if (_hasRewards)
            {
                // Only the first reward entry is shown, matching the id stored above for claiming.
                SetupRewardIcons(message.Rewards.Rewards[0].Reward);
            }
        }

        private void SetupRewardIcons(GIReward giRewards)
        {
            // Cleared first so that drops from an earlier message are not kept; guaranteed items
            // come before possible ones in the bound list.
            _rewardDrops.Clear();
            _rewardDrops.AddRange(giRewards.GuaranteedItems);
            _rewardDrops.AddRange(giRewards.PossibleItems);
            RewardsListBinding.Value = _rewardDrops;
        }
    }
}
