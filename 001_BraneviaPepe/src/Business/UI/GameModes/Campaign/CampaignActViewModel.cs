/*
 * Shows the detail panel for the selected campaign act: title, description, cover image, stage
 * list and a countdown to the campaign's next reset. While visible it listens for act-selected and
 * campaign-updated messages. A new selection fills the bindings, raises a region message for the
 * act's background, and finds the stage to scroll to. It then restarts the timer and requests
 * reward info for every stage's reward hash. That request is asynchronous, so its result is
 * applied only if the same act is still selected, and a reward-updated message is then raised.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign
{
    public class CampaignActViewModel : ScrollableViewModel
    {
        public PropertyBinding<string> Title;
        public PropertyBinding<string> Description;
        public PropertyBinding<string> CampaignImagePath;
        public PropertyBinding<List<StageInfo>> Stages;
        public PropertyBinding<string> Timer;

        /// <summary>
        /// The cover card is shown only when the selected act maps a cover image asset, and it is
        /// hidden again in OnHide.
        /// </summary>
        [SerializeField] private RectTransform _coverCardRectTransform;

        /// <summary>
        /// A single instance is created once and raised each time reward info arrives, instead of
        /// allocating a new message per raise.
        /// </summary>
        private readonly CampaignActRewardUpdatedMessage _rewardUpdatedMessage = new CampaignActRewardUpdatedMessage();

        /// <summary>
        /// Null while hidden. It is compared against each incoming selection and against the act
        /// captured by a pending reward request.
        /// </summary>
        private ActInfo _actInfo;
        /// <summary>
        /// Rebuilt on every selection with one reward hash reference per stage. The initial
        /// capacity only preallocates, and the list grows if an act has more stages.
        /// </summary>
        private readonly List<string> _hashIds = new List<string>(9);
        /// <summary>
        /// Created lazily by SetupTimer, reused across selections and campaign updates, and
        /// disposed in OnHide.
        /// </summary>
        private AutomaticClockHelper _clockHelper;
        /// <summary>
        /// Index of the first stage whose MaximumStarCount is zero, or the stage count when no
        /// stage has zero. SetScrollPosition centres the list on it.
        /// </summary>
        private int _lastStage;

        public override void OnShow()
        {
            base.OnShow();
            // Both listeners are removed in OnHide, so messages only reach this view while it is
            // shown.
            MessageRouter.AddListener<ActSelectedMessage>(OnActSelectedMessageReceived);
            MessageRouter.AddListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);
        }

        private void OnCampaignUpdatedMessage(CampaignUpdatedMessage campaignUpdatedMessage)
        {
            // Updates for other campaigns, or updates arriving before any act is selected, are
            // ignored. Only the countdown is refreshed here; the stage list is left as it was.
            if (_actInfo != null && _actInfo.Chapter.Campaign.CampaignId == campaignUpdatedMessage.Campaign.CampaignId)
            {
                SetupTimer(campaignUpdatedMessage.Campaign.NextResetTime);
            }
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<ActSelectedMessage>(OnActSelectedMessageReceived);
            MessageRouter.RemoveListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);
            if (_coverCardRectTransform != null)
            {
                _coverCardRectTransform.gameObject.SetActive(false);
            }

            if (_clockHelper != null)
            {
                _clockHelper.Dispose();
                _clockHelper = null;
            }

            // Clearing _actInfo lets the next selection of the same act pass the equality check
            // and rebuild the view. It also makes any reward response still in flight fail its
            // requestedAct comparison and be dropped.
            _lastStage = 0;
            _actInfo = null;
            base.OnHide();
        }

        private void OnActSelectedMessageReceived(ActSelectedMessage msg)
        {
            // This is a reference comparison, so reselecting the act already shown does nothing
            // and sends no new reward request.
            if (_actInfo == msg.SelectedAct)
            {
                return;
            }

            _actInfo = msg.SelectedAct;

            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            if (_coverCardRectTransform != null)
            {
                if (msg.SelectedAct.GameItem.AssetsMap.ContainsKey(EAssetType.CampaignCoverImage))
                {
                    var ls = ServiceFactory.Instance.Resolve<LocalizationService>();

                    // IndexOf is zero-based, so an act at index 2 yields 3. That number fills the
                    // {0} placeholder of the localized title.
                    var actNumber = msg.SelectedAct.Chapter.Acts.IndexOf(msg.SelectedAct) + 1;
                    var titleKey = LocalizationFacade.GetLocalizationKey(_actInfo.GameItem, "TITLE", assetFacade, EAssetType.TitleKey);
                    var descKey = LocalizationFacade.GetLocalizationKey(_actInfo.GameItem, "TITLE", assetFacade, EAssetType.DescriptionKey);

                    Title.Value = string.Format(ls.Localize(titleKey), actNumber).ToUpper();
                    Description.Value = ls.Localize(descKey);
                    CampaignImagePath.Value = assetFacade.GetMappedAssetUnityPath(msg.SelectedAct.GameItem, EAssetType.CampaignCoverImage, string.Empty);
                    _coverCardRectTransform.gameObject.SetActive(true);
                }
                else
                {
                    _coverCardRectTransform.gameObject.SetActive(false);
                }
            }

            // The background asset path of the act serves as the region id. No region message is
            // raised when the act maps no background.
            var regionKey = assetFacade.GetMappedAssetUnityPath(msg.SelectedAct.GameItem, EAssetType.Background, string.Empty);
            if (!string.IsNullOrEmpty(regionKey))
            {
                MessageRouter.RaiseMessage(new RegionSelectedMessage() { Origin = RegionSelectedMessage.EOrigin.Campaign, RegionId = regionKey });
            }

            // For example, stages with maximum stars 3, 3, 0, 3 stop the walk at 2, while four
            // stages that all have nonzero maximums leave _lastStage at 4.
            _lastStage = 0;
            while (_lastStage < msg.SelectedAct.Stages.Count)
            {
                if (msg.SelectedAct.Stages[_lastStage].MaximumStarCount == 0)
                    break;

                _lastStage++;
            }

            Stages.Value = msg.SelectedAct.Stages;
            SetupTimer(msg.SelectedAct.Chapter.Campaign.NextResetTime);

            _hashIds.Clear();
            for (var i = 0; i < msg.SelectedAct.Stages.Count; i++)
            {
                _hashIds.Add(msg.SelectedAct.Stages[i].GetRewardHashReference());
            }

            // The previous rewards are removed before the request, so the act holds no stale
            // entries while the response is pending.
            _actInfo.RewardHashInfoMap.Clear();

            // Captures the act at request time. The callback discards a response that arrives
            // after another act was selected or after OnHide cleared _actInfo.
            var requestedAct = _actInfo;
            ServiceFactory.Instance.Resolve<InfoButtonFacade>().ListRewardHashInfo(_hashIds,
                result =>
                {
                    if (requestedAct == _actInfo)
                    {
                        OnRewardHashListSucceeded(result);
                    }
                });
        }

        private void OnRewardHashListSucceeded(Dictionary<string, RewardInfoList> obj)
        {
            if (_actInfo == null)
            {
                return;
            }

            // Stores the response in place of the map cleared at selection time, then notifies
            // listeners through the shared message.
            _actInfo.RewardHashInfoMap = obj;
            MessageRouter.RaiseMessage(_rewardUpdatedMessage);
        }

        private void SetupTimer(long nextResetTime)
        {
            if (_clockHelper == null)
            {
                _clockHelper = new AutomaticClockHelper(Timer);
            }

            var globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();

            // Seconds from now until the campaign's next reset, as computed by GlobalTimeFacade.
            var remainingSeconds = globalTimeFacade.GetDifferenceInSeconds(nextResetTime);

            // Stopping first makes a reused clock take the new time. When the reset moment has
            // already passed, the remaining time is still set but the clock is not started.
            _clockHelper.Stop();
            _clockHelper.SetRemainingTime(remainingSeconds);

            if (remainingSeconds > 0)
            {
                _clockHelper.Start();
            }
        }

        public void SetScrollPosition()
        {
            // Uses the stage index from the latest selection. It is 0 before any selection and
            // after OnHide.
            CentralizeScrollRectOnChild(_lastStage);
        }
    }

    public class ActSelectedMessage
    {
        /// <summary>
        /// Both CampaignActViewModel and CampaignCollectionViewModel listen for this message to
        /// react to the act chosen by the player.
        /// </summary>
        public ActInfo SelectedAct;
    }

    public class CampaignUpdatedMessage
    {
        /// <summary>
        /// CampaignActViewModel refreshes its countdown and CampaignViewModel reloads its chapters
        /// when this carries their campaign's id.
        /// </summary>
        public CampaignInfo Campaign;
    }

    public class StageUpdatedMessage
    {
        public StageInfo Stage;
    }
}
