/*
 * Models one act of a campaign chapter. It holds its parent chapter, a priority taken from the
 * chapter's game item, its unlock status and a StageInfo list built from the server's stage
 * statuses. Update refreshes the status and each stage in place. Unlock-requirement checks cascade
 * from the act down to its stages. Reward lists are kept in a map keyed by reward hash id, which
 * stages read through GetRewardsByHashId.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Frictionless;

using Pepe.Client.Services.Transport.Battle.Campaign.V2;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Campaign
{
    public class ActInfo : BaseCampaignEntity<GIAct>
    {
        /// <summary>
        /// Filled outside this class; when a key is missing, GetRewardsByHashId returns null.
        /// </summary>
        public Dictionary<string, RewardInfoList> RewardHashInfoMap = new Dictionary<string, RewardInfoList>();

        public ActInfo(ChapterInfo chapter, TActInfo obj) : base(obj.ActId)
        {
            Chapter = chapter;
            ActId = obj.ActId;
            // Without a chapter game item, Priority keeps its default of 0 and only an error is
            // logged.
            if (chapter.GameItem != null) //unity mocks
            {
                Priority = chapter.GameItem.ActPriority[obj.ActId];
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("[ActInfo] chapter.GameItem == null. obj.ActId = {0}", obj.ActId);
            }
            // The first UpdateStatus call creates Status, so it has to run before anything reads
            // Status.
            UpdateStatus(obj.Enabled);

            Stages = new List<StageInfo>();
            for (int i = 0; i < obj.StageStatus.Count; ++i)
            {
                Stages.Add(new StageInfo(this, obj.StageStatus[i]));
            }
        }

        public string ActId { get; private set; }
        public ChapterInfo Chapter { get; private set; }
        public List<StageInfo> Stages { get; private set; }
        public int Priority { get; private set; }

        /// <summary>
        /// Stages are matched by StageId rather than by position, so the incoming order may differ,
        /// but the incoming list must not be longer than Stages.
        /// </summary>
        public void Update(TActInfo obj)
        {
            UpdateStatus(obj.Enabled);
            for (int i = 0; i < obj.StageStatus.Count; ++i)
            {
                Stages[i].Update(obj.StageStatus.Find(p => p.StageId == Stages[i].StageId));
            }
        }

        /// <summary>
        /// Returns true as soon as the act itself or any stage reports a change; later stages are
        /// then not checked.
        /// </summary>
        public override bool HasUnlockRequirementChanged(ELockReason reason, object data)
        {
            if (base.HasUnlockRequirementChanged(reason,data))
            {
                return true;
            }
            for (int i = 0; i < Stages.Count; ++i)
            {
                if (Stages[i].HasUnlockRequirementChanged(reason,data))
                {
                    return true;
                }
            }
            return false;
        }

        public RewardInfoList GetRewardsByHashId(string rewardHashId)
        {
            RewardInfoList rewards;
            if (RewardHashInfoMap.TryGetValue(rewardHashId, out rewards))
            {
                return rewards;
            }
            return null;
        }
    }
}
