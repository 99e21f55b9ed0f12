/*
 * Drives one campaign card in a list, supplying a base card view model with the asset source, lock
 * state and star progress text for the stored campaign. SetData stores the campaign. OnShow fills
 * the description, the notification badge and, for event campaigns that have a live-ops player
 * event, a countdown until that event changes state. OnHide disposes the countdown, and OnClick
 * passes the campaign to the battle mode facade.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign
{
    public class CampaignCardViewModel : BaseCampaignCardViewModel
    {
        /// <summary>
        /// Null when SetData received anything other than a CampaignInfo. The overrides then return
        /// null, false or an empty string, and OnShow skips filling the bindings.
        /// </summary>
        private CampaignInfo _campaign;
        public PropertyBinding<string> Description;
        public PropertyBinding<string> Timer;
        public PropertyBinding<bool> HasTimer;
        public PropertyBinding<IEnumerable<string>> NotificationBadge;
        private AutomaticClockHelper _clockHelper;

        public override void SetData(object data)
        {
            base.SetData(data);
            // The `as` cast yields null for other data types instead of throwing.
            _campaign = data as CampaignInfo;
        }

        protected override GIBaseItem GetAssetMappingSource()
        {
            return _campaign != null ? _campaign.GameItem : null;
        }

        protected override bool IsLocked()
        {
            // A card without a campaign counts as unlocked.
            return _campaign != null && !_campaign.Status.Enabled;
        }

        protected override string GetFormattedStarProgress()
        {
            // For example, 7 earned stars of 30 gives "7/30".
            return _campaign != null ? string.Format("{0}/{1}", _campaign.EarnedStars, _campaign.TotalStars) : string.Empty;
        }

        public override void OnShow()
        {
            base.OnShow();

            if (_campaign != null)
            {
                var assetService = ServiceFactory.Instance.Resolve<AssetFacade>();
                string descriptionKey;
                // An enabled campaign shows its description key. A locked one shows the lock
                // description of the first unlock requirement matching its lock reasons. Both
                // results are assigned to Description without calling Localize here.
                if (_campaign.Status.Enabled)
                {
                    descriptionKey = LocalizationFacade.GetLocalizationKey(_campaign.GameItem, "DESCRIPTION", assetService, EAssetType.DescriptionKey);
                }
                else
                {
                    descriptionKey = _campaign.GameItem.GetFirstUnlockRequirement(_campaign.Status.LockReasons).GetLockDescription();
                }
                Description.Value = descriptionKey;

                // The badge value is looked up by campaign id in the campaign badge nodes and
                // formatted into the string list the badge binding expects.
                var notificationValue = NotificationBadgeManager.Instance.GetNotificationValue<CampaignNotificationBadgeNode>(_campaign.CampaignId);
                NotificationBadge.Value = InGameNotificationUtils.FormatSingle(notificationValue);

                if (_campaign.GameItem.CampaignType == GICampaign.ECampaignType.Event)
                {
                    var liveOpsEventFacade = Frictionless.ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
                    var liveOpsEvents = liveOpsEventFacade.GetPlayerEventByCampaignId(_campaign.CampaignId);
                    // The timer is shown only for event campaigns that have a player event.
                    // Non-event campaigns hide it in the else branch.
                    HasTimer.Value = liveOpsEvents != null;
                    if (HasTimer.Value)
                    {
                        var globalTimeFacade = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();

                        var currentTime = globalTimeFacade.ServerTime();
                        var finalTime = liveOpsEvents.GetDateToChangeState();

                        HasTimer.Value = true;

                        // A clock kept from an earlier OnShow without an OnHide in between is
                        // stopped before its time is reset.
                        if (_clockHelper == null)
                        {
                            _clockHelper = new AutomaticClockHelper(Timer);
                        }
                        else
                        {
                            _clockHelper.Stop();
                        }

                        // The difference is divided by 1000 to get seconds. Mathf.Max clamps an
                        // end that has already passed to 0, for example 5000 ms ago gives -5 and
                        // then 0, so the clock is not started.
                        var remainingTime = Mathf.Max(0, (finalTime - currentTime) / 1000);
                        _clockHelper.SetRemainingTime(remainingTime);
                        if (remainingTime > 0)
                        {
                            _clockHelper.Start();
                        }
                    }
                }
                else
                {
                    HasTimer.Value = false;
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
            // Disposing here and nulling the field makes the next OnShow create a fresh clock
            // bound to Timer.
            if (_clockHelper != null)
            {
                _clockHelper.Dispose();
                _clockHelper = null;
            }
        }

        public void OnClick()
        {
            ServiceFactory.Instance.Resolve<BattleModeFacade>().SelectCampaign(_campaign);
        }
    }
}
