/*
 * Sits at the top of the campaign tree. It holds stars, priority, unlock status and a ChapterInfo
 * list built from the server's chapter data; each chapter builds its acts, and each act builds its
 * stages. Update refreshes the same objects in place, matching chapters by id. Unlock-requirement
 * checks cascade down through every level. The instance checks tell challenge campaigns apart by
 * the first chapter's server data, while the static predicates sort campaigns into event, fixed or
 * daily by game item configuration.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Frictionless;
using Pepe.Client.Services.Transport.Battle.Campaign.V2;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Campaign
{
    public class CampaignInfo : BaseCampaignEntity<GICampaign>
    {
        /// <summary>
        /// Priority comes from the caller rather than from a game item lookup; each ChapterInfo
        /// reads this campaign's GameItem while it is built.
        /// </summary>
        public CampaignInfo(TCampaignInfo obj, int priority) : base(obj.CampaignId)
        {
            CampaignId = obj.CampaignId;
            EarnedStars = obj.EarnedStars;
            TotalStars = obj.TotalStars;
            Priority = priority;
            UpdateStatus(obj.Enabled);

            Chapters = new List<ChapterInfo>(obj.ChaptersInfo.Count);
            for (int i = 0; i < obj.ChaptersInfo.Count; ++i)
            {
                Chapters.Add(new ChapterInfo(this, obj.ChaptersInfo[i]));
            }
        }

        public string CampaignId { get; private set; }
        public List<ChapterInfo> Chapters { get; private set; }
        public int Priority { get; private set; }
        public int EarnedStars { get; private set; }
        public int TotalStars { get; private set; }
        /// <summary>
        /// Stays 0 until Update receives a TPlayerCampaignStatus.
        /// </summary>
        public long NextResetTime { get; private set; }

        public void Update(TPlayerCampaignStatus obj)
        {
            NextResetTime = obj.NextResetTime;
        }

        /// <summary>
        /// Chapters are matched by ChapterId, not by position; the incoming list must not be longer
        /// than Chapters.
        /// </summary>
        public void Update(TCampaignInfo obj)
        {
            EarnedStars = obj.EarnedStars;
            TotalStars = obj.TotalStars;
            UpdateStatus(obj.Enabled);
            for (int i = 0; i < obj.ChaptersInfo.Count; ++i)
            {
                Chapters[i].Update(obj.ChaptersInfo.Find(p => p.ChapterId == Chapters[i].ChapterId));
            }
        }

        public override bool HasUnlockRequirementChanged(ELockReason reason, object data)
        {
            if (base.HasUnlockRequirementChanged(reason, data))
            {
                return true;
            }
            for (int i = 0; i < Chapters.Count; ++i)
            {
                if (Chapters[i].HasUnlockRequirementChanged(reason,data))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first chapter decides: a remaining-completions value of 0 or more there makes
        /// this true, while -1 makes the counterpart below true, given the same enabled and
        /// non-empty checks.
        /// </summary>
        public bool IsAvailableDailyChallenge()
        {           
            return Status.Enabled &&
                   !Branevia.Pepe.Common.Util.Collections.CollectionExtensions.IsNullOrEmpty(Chapters) &&
                   Chapters[0].IsChallenge;
        }

        public bool IsAvailableMarvinInvasionCampaign()
        {
            return Status.Enabled &&
                   !Branevia.Pepe.Common.Util.Collections.CollectionExtensions.IsNullOrEmpty(Chapters) &&
                   !Chapters[0].IsChallenge;
        }

        /// <summary>
        /// Static so it can serve as a filter predicate. The &amp;&amp; chain stops at the first
        /// failing test, and a campaign locked with AboveLevel is excluded even when it is
        /// otherwise available.
        /// </summary>
        public static bool IsAvailableEventCampaign(CampaignInfo p, LiveOpsEventFacade eventFacade)
        {
            return p.GameItem.IsAvailable &&
                   !p.Status.LockReasons.Contains(ELockReason.AboveLevel) &&
                   p.GameItem.CampaignType == GICampaign.ECampaignType.Event &&
                   eventFacade.GetPlayerEventByCampaignId(p.CampaignId) != null &&
                   p.Chapters.Count != 0;
        }

        /// <summary>
        /// Fixed and daily campaigns share the Fixed type and differ only in the first chapter game
        /// item's IsDailyChallenge; Chapters[0] is read only after the count check passes.
        /// </summary>
        public static bool IsAvailableFixedCampaign(CampaignInfo p)
        {
            return p.GameItem.IsAvailable &&
                   !p.Status.LockReasons.Contains(ELockReason.AboveLevel) &&
                   p.GameItem.CampaignType == GICampaign.ECampaignType.Fixed &&
                   p.Chapters.Count != 0 && !p.Chapters[0].GameItem.IsDailyChallenge;
        }

        public static bool IsAvailableDailyCampaign(CampaignInfo p)
        {
            return p.GameItem.IsAvailable &&
                   !p.Status.LockReasons.Contains(ELockReason.AboveLevel) &&
                   p.GameItem.CampaignType == GICampaign.ECampaignType.Fixed &&
                   p.Chapters.Count != 0 && p.Chapters[0].GameItem.IsDailyChallenge;
        }
    }
}
