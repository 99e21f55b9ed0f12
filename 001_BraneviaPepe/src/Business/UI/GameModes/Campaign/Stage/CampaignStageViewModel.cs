/*
 * Drives the bound display of one campaign stage, built from the StageInfo passed to SetData:
 * title, stars, win-limit text, description, defenders with total power, rewards, and the enabled
 * or locked state. OnShow picks the challenge or campaign bottom view model from the stage's
 * chapter, hands it the stage, fills the bindings through UpdateData, then subscribes to three
 * messages; OnHide undoes both. The campaign and stage handlers refresh only when the message's id
 * matches this stage or its campaign, while the act-reward handler always reloads rewards. SetData
 * must come before OnShow, since OnShow does nothing beyond the base call when no stage is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.GameModes.Campaign.Stage.BottomContainers;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign.Stage
{
    public class CampaignStageViewModel : ViewModel
	{
	    public PropertyBinding<string> Power;
	    public PropertyBinding<string> Title;
	    public PropertyBinding<string> ShortDescription;
	    public PropertyBinding<string> RewardsTitle;
	    public PropertyBinding<string> LockedDescription;
	    public PropertyBinding<string> GameItemName;
	    public PropertyBinding<bool> Enabled;
	    public PropertyBinding<bool> RecentlyUnlocked;
		public PropertyBinding<int> Stars;
	    public PropertyBinding<IEnumerable<BaseTownRaidCharAttribs>> Defenders;
	    public PropertyBinding<List<RewardDrop>> PossibleRewards;
	    public PropertyBinding<bool> ShowRewardsLoadingWheel;
	    public PropertyBinding<string> WinLimitText;
	    public PropertyBinding<bool> IsChallenge;

	    private StageInfo _stage;
        private LocalizationService _localeService;
        private BattleModeFacade _battleModeFacade;

        [SerializeField]
        private BottomCampaignStageViewModel _bottomCampaignViewModel;
        [SerializeField] 
        private BottomChallengeStageViewModel _bottomChallengeViewModel;

        /// <summary>
        /// Points at one of the two serialized bottom view models, chosen in OnShow; the later
        /// calls to it assume OnShow has set it.
        /// </summary>
        private BaseBottomStageViewModel _bottomViewModel;

	    [SerializeField]
	    [Header("Localization Keys")]
        private string _firstTimeRewardLocaleKey = "campaign_1st_time_reward";
        [SerializeField]
        private string _subsequentRewardLocaleKey = "campaign_subsequent_reward";
        [SerializeField]
        private string _counterHeaderLocaleKey = "campaign_battle_counter_header";
        [SerializeField]
        private string _stageUnlockLocaleKey = "campaign_stage_unlock";
        [SerializeField]
        private string _campaignLockedRequiredLevel = "campaign_campaing_unlock";

        private RewardInjection _rewardInjection;

        public override void SetData(object data)
        {
            // A non-StageInfo argument yields null, which makes OnShow and OnHide skip their stage
            // work; the reward list is cleared and the loading wheel shown until UpdateRewards
            // finishes.
            _stage = data as StageInfo;
            PossibleRewards.Value = null;
            ShowRewardsLoadingWheel.Value = true;
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_stage != null)
            {
                IsChallenge.Value = _stage.Act.Chapter.IsChallenge;
                // The bottom model must be chosen before UpdateData, because UpdateStatus forwards
                // to it.
                _bottomViewModel = IsChallenge.Value ? _bottomChallengeViewModel : _bottomCampaignViewModel;

                _bottomViewModel.SetData(_stage);
                _bottomViewModel.OnShow();

                UpdateData();

                // Listeners are added only when a stage is present, matching the removal in OnHide
                // under the same condition.
                MessageRouter.AddListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);
                MessageRouter.AddListener<StageUpdatedMessage>(OnStageUpdatedMessage);
                MessageRouter.AddListener<CampaignActRewardUpdatedMessage>(OnCampaignActRewardUpdated);
            }
        }

        public override void OnHide()
        {
            if (_stage != null)
            {
                MessageRouter.RemoveListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);
                MessageRouter.RemoveListener<StageUpdatedMessage>(OnStageUpdatedMessage);
                MessageRouter.RemoveListener<CampaignActRewardUpdatedMessage>(OnCampaignActRewardUpdated);
                _bottomViewModel.OnHide();
            }
            // Cleared even without a stage so a reused view never shows a previous stage's
            // rewards.
            PossibleRewards.Value = null;
            base.OnHide();
        }
        #region Subscribed Methods

        private void UpdateData()
        {
            // Services are resolved once, on first refresh; the null check on _battleModeFacade
            // guards both lookups, including _localeService, which the following steps rely on.
            if (_battleModeFacade == null)
            {
                _battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
                _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }
            UpdateBasicInfo();
            
            UpdateTazos();
            UpdateRewards();
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            var enabled = _stage.Status.Enabled;
            Enabled.Value = enabled;
            if (enabled)
                UpdateStageEnabled();
            else
                UpdateStageDisabled();
        }

        private void UpdateBasicInfo()
        {
            // One-based stage number for the header: the first stage in the act gives 1; a stage
            // missing from the list gives 0.
            var stageIndex = _stage.Act.Stages.IndexOf(_stage) + 1;
            Title.Value = string.Format(_localeService.Localize(_counterHeaderLocaleKey), stageIndex);
            Stars.Value = _stage.MaximumStarCount;
            // Shows remaining completions over the limit, e.g. 2 remaining of 5 gives "2/5".
            WinLimitText.Value =
                $"{_stage.RemainingCompletionsInPeriod}/{_stage.GameItem.WinLimit}";
            GameItemName.Value = _stage.GameItem.Name;

            var descriptionKey = LocalizationFacade.GetLocalizationKey<GIStage>(
                _stage.GameItem,
                "DESCRIPTION",
                ServiceFactory.Instance.Resolve<AssetFacade>(),
                EAssetType.DescriptionKey);
            ShortDescription.Value = _localeService.Localize(descriptionKey);
        }

        private void UpdateTazos()
        {
            var defenders = new List<BaseTownRaidCharAttribs>();
            // Copies each remote defender's id, level, quality and evolution into a new attribute
            // object; an empty defender list gives an empty binding and a power of "0".
            for (int i = 0; i < _stage.GameItem.Defenders.Count; i++)
            {
                defenders.Add(new RemoteTownRaidCharAttribs(
                    _stage.GameItem.Defenders[i].CharacterId,
                    _stage.GameItem.Defenders[i].Level,
                    _stage.GameItem.Defenders[i].Quality,
                    _stage.GameItem.Defenders[i].Evolution));
            }
            Defenders.Value = defenders;
            Power.Value = defenders.Sum(i => i.Power).ToString();
        }

        private void UpdateRewards()
        {
            // Also guards the act-reward message handler, which can arrive before a stage is set.
            if (_stage == null) return;
            // An empty list replaces the null set in SetData, so the view shows no rewards while
            // they load.
            PossibleRewards.Value = new List<RewardDrop>();
            RewardsTitle.Value =
                _localeService.Localize(_stage.AlreadyBeatenStage ? _subsequentRewardLocaleKey : _firstTimeRewardLocaleKey);
            if (_rewardInjection == null) _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
            // When the stage cannot update its rewards, the method stops here and
            // ShowRewardsLoadingWheel keeps its previous value.
            if (!_stage.UpdateRewards(_rewardInjection)) return;
            UpdateRewards(_stage.Rewards);
        }
        
        private void UpdateRewards(RewardInfoList rewardInfo)
        {
            // Falls back to the stage's reward game item when the stage's reward info is null or
            // holds no entries; if that item is not a GIReward, the empty list stays.
            if (!AssignRewards(rewardInfo))
            {
                var gameItemReference = _stage.GetRewardReference();
                var gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(gameItemReference);
                if (gameItem is GIReward informationReward)
                {
                    AssignRewards(informationReward.GuaranteedItems, informationReward.PossibleItems);
                }
            }

            // The wheel is hidden whether or not any rewards were found.
            ShowRewardsLoadingWheel.Value = false;
        }

        private bool AssignRewards(RewardInfoList rewardInfo)
        {
            if (rewardInfo == null) return false;
            var countGuaranteed = rewardInfo.Guaranteed.Count;
            var countPossible = rewardInfo.Possible.Count;
            var countSpecial = rewardInfo.OneGuaranteed.Count;

            // Returning false here triggers the GIReward fallback in the caller.
            if (countGuaranteed <= 0 && countPossible <= 0 && countSpecial <= 0) return false;

            // Order is guaranteed, then possible, then every one-guaranteed group flattened; e.g.
            // 2 guaranteed, 1 possible and groups of 3 and 2 give 8 entries.
            var rewards = new List<RewardDrop>();

            // Guaranteed Reward
            for (var i = 0; i < countGuaranteed; i++)
            {
                rewards.Add(GetRewardDrop(rewardInfo.Guaranteed[i].Drop));
            }

            // Possible Reward
            for (var i = 0; i < countPossible; i++)
            {
                rewards.Add(GetRewardDrop(rewardInfo.Possible[i].Drop));
            }

            // One guaranteed reward
            for (int i = 0; i < countSpecial; i++)
            {
                for (int j = 0; j < rewardInfo.OneGuaranteed[i].Count; j++)
                {
                    rewards.Add(GetRewardDrop(rewardInfo.OneGuaranteed[i][j].Drop));
                }
            }
            
            PossibleRewards.Value = rewards;
            return true;
        }
        
        private void AssignRewards(RewardDrop[] guaranteed, RewardDrop[] possible)
        {
            var rewards = new List<RewardDrop>();

            for (int i = 0; i < guaranteed.Length; i++)
            {
                rewards.Add(GetRewardDrop(guaranteed[i]));
            }

            for (int i = 0; i < possible.Length; i++)
            {
                rewards.Add(GetRewardDrop(possible[i]));
            }

            PossibleRewards.Value = rewards;
        }

        /// <summary>
        /// Builds a new drop instead of editing the source, and marks it special only while the
        /// stage is enabled, so a locked stage shows no special highlight.
        /// </summary>
        private RewardDrop GetRewardDrop(RewardDrop rewardDrop)
        {
            return new RewardDrop
            {
                ItemId = rewardDrop.ItemId,
                Max = rewardDrop.Max,
                Min = rewardDrop.Min,
                IsSpecial = _stage.Status.Enabled && rewardDrop.IsSpecial
            };
        }

        private void UpdateStageEnabled()
        {
            _bottomViewModel.UpdateStageEnabled(_stage);
            
            // The just-unlocked flag is consumed here: it is reset right after RecentlyUnlocked is
            // raised, so the unlock state is shown only on the first refresh that sees it.
            if (_stage.JustUnlocked)
            {
                RecentlyUnlocked.Value = true; 
                _stage.ResetJustUnlockedFlag();
            }
        }

        private void OnCampaignActRewardUpdated(CampaignActRewardUpdatedMessage obj)
        {
            UpdateRewards();
        }

        private void UpdateStageDisabled()
        {
            Enabled.Value = false;
            _bottomViewModel.UpdateStageDisabled();
            
            // An explicit unlock description asset takes precedence over the generated locked
            // text.
            if (_stage.GameItem.AssetsMap
                .ContainsKey(EAssetType.UnlockDescriptionKey))
            {
                var locKey = ServiceFactory.Instance.Resolve<AssetFacade>().GetMappedAssetUnityPath(_stage.GameItem,
                    EAssetType.UnlockDescriptionKey);
                LockedDescription.Value = _localeService.Localize(locKey);
            }
            else
            {
                // Matches by StageId, not reference, to find the stage's zero-based position in
                // its act.
                var stageIndex = _stage.Act.Stages.FindIndex(i => i.StageId == _stage.StageId);

                if (stageIndex > 0)
                {
                    // The zero-based index of this stage equals the one-based number of the
                    // previous stage, so for the third stage (index 2) the text names stage 2.
                    var previousStage = _stage.Act.Stages[stageIndex - 1];
                    var reqStars = previousStage.GameItem.StartCountToNextStage;
                    // When the previous stage already has more stars than required, no locked text
                    // is set and LockedDescription keeps its prior value.
                    if (previousStage.MaximumStarCount > reqStars) return;
                    LockedDescription.Value = string.Format(
                        _localeService.Localize(_stageUnlockLocaleKey),
                        reqStars,
                        string.Format(_localeService.Localize(_counterHeaderLocaleKey), stageIndex));
                }
                else if (!_stage.Act.Status.Enabled)
                {
                    LockedDescription.Value = string.Format(
                        _localeService.Localize(_campaignLockedRequiredLevel),
                        _stage.Act.Chapter.Acts.IndexOf(_stage.Act) + 1);
                }
            }
        }

        private void OnCampaignUpdatedMessage(CampaignUpdatedMessage msg)
        {
            if (_stage != null 
                && _stage.Act.Chapter.Campaign.CampaignId == msg.Campaign.CampaignId)
            {
                UpdateData();
            }
        }

        private void OnStageUpdatedMessage(StageUpdatedMessage obj)
        {
            // A stage update refreshes only the header data and the status, not defenders or
            // rewards.
            if (_stage == null || !(_stage.StageId == obj.Stage.StageId)) return;
            UpdateBasicInfo();
            UpdateStatus();
        }

        #endregion

        public void SelectStage()
        {
            _bottomViewModel.SelectStage(_stage);
        }

        #region Mocks

        public void AutoWin()
        {
            _bottomViewModel.AutoWin(_stage);
        }

        #endregion
    }
}
