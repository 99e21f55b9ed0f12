/*
 * Models one chapter of a campaign. It copies stars and remaining challenge completions from the
 * server data, takes its priority from the parent campaign's game item and builds one ActInfo per
 * act status. Update refreshes the fields and acts in place. HasUnlockRequirementChanged checks
 * the chapter first and then each act.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Pepe.Client.Services.Transport.Battle.Campaign.V2;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Campaign
{
    public class ChapterInfo : BaseCampaignEntity<GIChapter>
    {
        public CampaignInfo Campaign;
        public string ChapterId;
        public List<ActInfo> Acts;
        public int Priority;
        public int EarnedStars;
        public int TotalStars;
        /// <summary>
        /// A value of -1 marks a chapter that is not a challenge; 0 remaining completions still
        /// counts as a challenge.
        /// </summary>
        public int ChallengeRemainingCompletions;

        public ChapterInfo(CampaignInfo campaign, TChapterInfo obj) : base(obj.ChapterId)
        {
            Campaign = campaign;
            ChapterId = obj.ChapterId;
            EarnedStars = obj.EarnedStars;
            TotalStars = obj.TotalStars;
            ChallengeRemainingCompletions = obj.RemainingCompletionsInPeriod;
            // Needs the parent campaign's GameItem, so that game item must resolve before chapters
            // are built.
            Priority = campaign.GameItem.ChapterPriority[obj.ChapterId];
            UpdateStatus(obj.Enabled);

            Acts = new List<ActInfo>(obj.ActStatus.Count);
            for (int i = 0; i < obj.ActStatus.Count; ++i)
            {
                Acts.Add(new ActInfo(this, obj.ActStatus[i]));
            }
        }

        public bool IsChallenge
        {
            get { return ChallengeRemainingCompletions > -1; }
        }

        /// <summary>
        /// Acts are matched by ActId, so the incoming order may differ, but the incoming list must
        /// not be longer than Acts.
        /// </summary>
        public void Update(TChapterInfo obj)
        {
            EarnedStars = obj.EarnedStars;
            TotalStars = obj.TotalStars;
            ChallengeRemainingCompletions = obj.RemainingCompletionsInPeriod;
            UpdateStatus(obj.Enabled);
            for (int i = 0; i < obj.ActStatus.Count; ++i)
            {
                Acts[i].Update(obj.ActStatus.Find(p => p.ActId == Acts[i].ActId));
            }
        }
        
        public override bool HasUnlockRequirementChanged(ELockReason reason, object data)
        {
            if (base.HasUnlockRequirementChanged(reason, data))
            {
                return true;
            }
            for (int i = 0; i < Acts.Count; ++i)
            {
                if (Acts[i].HasUnlockRequirementChanged(reason,data))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
