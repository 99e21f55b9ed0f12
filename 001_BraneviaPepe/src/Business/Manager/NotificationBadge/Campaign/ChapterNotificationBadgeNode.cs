/*
 * Badge node for one chapter, keyed by its ChapterId, with one ActNotificationBadgeNode per act;
 * it reports the sum of their values.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.Campaign
{
    public class ChapterNotificationBadgeNode: NotificationBadgeNode
    {
        public ChapterNotificationBadgeNode(ChapterInfo chapterInfo, HashSet<string> savedBadgeState)
            :base(chapterInfo.ChapterId)
        {
            // Acts are added in list order, and every act receives the same saved state set.
            for (var i = 0; i < chapterInfo.Acts.Count; i++)
            {
                AddChild(new ActNotificationBadgeNode(chapterInfo.Acts[i], savedBadgeState));
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
