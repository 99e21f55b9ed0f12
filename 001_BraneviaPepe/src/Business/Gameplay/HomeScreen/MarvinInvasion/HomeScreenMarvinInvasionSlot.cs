/*
 * Drives the home screen slot for fixed Marvin invasion campaigns. It caches the campaigns that
 * pass ValidCampaign and reports the earned-to-total stars of the enabled ones through
 * Progression. It sets a single notification badge from chapter badge values, refreshing both on
 * home-screen entry and whenever a CampaignUpdatedMessage arrives. A click either opens the game
 * modes state or selects the only matching campaign directly.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Common.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.source.Business.Gameplay.GameModes;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.MarvinInvasion
{
    public class HomeScreenMarvinInvasionSlot : BaseHomeScreenSlot
    {
        /// <summary>
        /// Receives the progress text as "earned/total", for example "8/15".
        /// </summary>
        public UnityEventString Progression;
        /// <summary>
        /// Stays null until OnEnable or a campaign update fills it; UpdateNotification() treats
        /// null as a zero badge.
        /// </summary>
        private List<CampaignInfo> _fixedCampaigns;

        protected override void OnEnterHomeScreen()
        {
            base.OnEnterHomeScreen();
            if (IsUnlocked())
            {
                UpdateNotification();
            }
        }

        protected override void Start()
        {
            base.Start();
            MessageRouter.AddListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MessageRouter.RemoveListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);
        }

        /// <summary>
        /// A campaign counts only if it is an available Marvin invasion campaign, is not locked for
        /// being above the player's level, is of the Fixed type, and its first chapter is not a
        /// daily challenge. Chapters[0] requires at least one chapter.
        /// </summary>
        private bool ValidCampaign(CampaignInfo campaign)
        {
            if (!campaign.IsAvailableMarvinInvasionCampaign())
            {
                return false;
            }

            if (campaign.Status.LockReasons.Contains(ELockReason.AboveLevel))
            {
                return false;
            }

            return campaign.GameItem.CampaignType == Core.PepePlatform.Services.GameItem.BattleModes.GICampaign.ECampaignType.Fixed && !campaign.Chapters[0].GameItem.IsDailyChallenge;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateCampaignList();

            // Only campaigns whose item is available and whose status is enabled add to the
            // totals. For example, enabled campaigns with 3 of 9 and 5 of 6 stars give "8/15", and
            // a locked third campaign is ignored.
            int totalStars = 0, collectedStars = 0;
            foreach (var campaign in _fixedCampaigns)
            {
                if (campaign.GameItem.IsAvailable && campaign.Status.Enabled)
                {
                    totalStars += campaign.TotalStars;
                    collectedStars += campaign.EarnedStars;
                }
            }
            Progression.Invoke( $"{collectedStars}/{totalStars}");
        }

        protected override void DoClick()
        {
            base.DoClick();
            var facade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            // The list is rebuilt here rather than taken from the cache, so the click uses the
            // campaigns as they are now.
            var marvinInvasionCampaigns = facade.Campaigns.FindAll(ValidCampaign);
            // With no matching campaign, nothing happens beyond the base click.
            if (marvinInvasionCampaigns.Count > 1)
            {
                // The Fixed group flag is passed as the state context for the game modes screen.
                UIManager.Instance.ChangeState("GAME_MODES", CampaignsProvider.ECampaignGroupFlags.Fixed);
            }
            else if (marvinInvasionCampaigns.Count == 1)
            {   // only one campaign available, select it and do not open the GAME MODES state!
                facade.SelectCampaign(marvinInvasionCampaigns[0]);
            }
        }

        private void UpdateCampaignList()
        {
            var facade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            _fixedCampaigns = facade.Campaigns.FindAll(ValidCampaign);
        }

        private void OnCampaignUpdatedMessage(CampaignUpdatedMessage message)
        {
            // The cache is rebuilt before the badge is recomputed, so the badge sees added or
            // removed campaigns.
            UpdateCampaignList();
            UpdateNotification(_fixedCampaigns);
        }

        private void UpdateNotification()
        {
            if (_fixedCampaigns != null)
            {
                UpdateNotification(_fixedCampaigns);
            }
            else
            {
                UpdateNotification(0);
            }
        }

        private void UpdateNotification(List<CampaignInfo> campaigns)
        {
            int notificationValue = 0;
            // Sums the badge values of the enabled chapters of each available fixed campaign. Once
            // the running total is positive, the chapter loop breaks after the current chapter.
            // For example, if the first campaign's second chapter yields 2, its later chapters are
            // skipped and each following campaign contributes at most its first chapter.
            foreach (var campaign in campaigns)
            {
                if (CampaignInfo.IsAvailableFixedCampaign(campaign))
                {
                    foreach (var chapter in campaign.Chapters)
                    {
                        if (chapter.Status.Enabled)
                        {
                            notificationValue += NotificationBadgeManager.Instance.GetNotificationValue<ChapterNotificationBadgeNode>(chapter.ChapterId, true);
                        }

                        if (notificationValue > 0)
                        {
                            break;
                        }
                    }
                }
            }

            UpdateNotification(notificationValue);
        }

        private void UpdateNotification(int notificationValue)
        {
            SetSingleNotificationBadgeValue(notificationValue);
        }

        public override bool IsUnlocked()
        {
            return true;
        }
    }
}
