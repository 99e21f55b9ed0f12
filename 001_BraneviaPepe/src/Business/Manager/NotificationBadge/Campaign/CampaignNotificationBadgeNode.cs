/*
 * Badge node for one campaign, keyed by its CampaignId, with one ChapterNotificationBadgeNode per
 * chapter; it reports the sum of their values.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.Campaign
{
    public class CampaignNotificationBadgeNode: NotificationBadgeNode
    {
        public CampaignNotificationBadgeNode(CampaignInfo campaignInfo, HashSet<string> savedBadgeState)
            :base(campaignInfo.CampaignId)
        {
            // Chapters are added in list order, and the same saved state set is passed on to every
            // descendant.
            for (var i = 0; i < campaignInfo.Chapters.Count; i++)
            {
                AddChild(new ChapterNotificationBadgeNode(campaignInfo.Chapters[i], savedBadgeState));
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
