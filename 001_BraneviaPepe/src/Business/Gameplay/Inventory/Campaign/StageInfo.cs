/*
 * Models one stage of an act: stars reached, remaining completions in the period, a priority from
 * the parent act's game item, and the unlock status. Whether the stage has been beaten (any stars)
 * chooses between the initial and subsequent reward references. UpdateRewards uses the hash
 * reference to fetch rewards from the act's map and passes them through a RewardInjection.
 */
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Pepe.Client.Services.Transport.Battle.Campaign.V2;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Campaign
{
    public class StageInfo : BaseCampaignEntity<GIStage>
    {
        public StageInfo(ActInfo act, TStageInfo obj) : base(obj.StageId)
        {
            Act = act;
            StageId = obj.StageId;
            MaximumStarCount = obj.MaximumStarCount;
            Priority = act.GameItem.StagePriority[obj.StageId];
            UpdateStatus(obj.Enabled);
            RemainingCompletionsInPeriod = obj.RemainingCompletionsInPeriod;
        }

        public ActInfo Act { get; private set; }
        /// <summary>
        /// Null until UpdateRewards finds rewards for this stage.
        /// </summary>
        public RewardInfoList Rewards { get; private set; }
        public string StageId { get; private set; }
        public int MaximumStarCount { get; private set; }
        public int RemainingCompletionsInPeriod { get; private set; }
        public int Priority { get; private set; }
        public bool AlreadyBeatenStage { get { return MaximumStarCount > 0; } }

        public void Update(TStageInfo obj)
        {
            UpdateStatus(obj.Enabled);
            MaximumStarCount = obj.MaximumStarCount;
            RemainingCompletionsInPeriod = obj.RemainingCompletionsInPeriod;
        }

        /// <summary>
        /// Returns false and leaves Rewards null when the act's map has no entry; e.g. a stage with
        /// 0 stars looks up InitialRewardHashReference, while one with 2 stars looks up
        /// SubsequentHashReference.
        /// </summary>
        public bool UpdateRewards(RewardInjection rewardInjection)
        {
            string rewardHashId = GetRewardHashReference();

            Rewards = Act.GetRewardsByHashId(rewardHashId);
            if(Rewards != null)
            {
                Rewards = rewardInjection.GetUpdatedRewards(Rewards.RewardId, Rewards);
            }

            return Rewards != null;
        }

        public string GetRewardHashReference()
        {
            return AlreadyBeatenStage ? GameItem.SubsequentHashReference : GameItem.InitialRewardHashReference;
        }

        public string GetRewardReference()
        {
            return AlreadyBeatenStage? GameItem.SubsequentRewardReference : GameItem.InitialRewardReference;
        }
    }
}
