/*
 * Badge node for one campaign act, keyed by its ActId, that tracks only the act's first stage.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.Campaign
{
    public class ActNotificationBadgeNode: NotificationBadgeNode
    {
        public ActNotificationBadgeNode(ActInfo actInfo, HashSet<string> savedBadgeState)
            :base(actInfo.ActId)
        {
            // An act with no stages gets no child and so reports 0; otherwise only Stages[0] is
            // tracked, and later stages add nothing.
            if (actInfo.Stages.Count > 0)
            {
                AddChild(new StageNotificationBadgeNode(actInfo.Stages[0], savedBadgeState));
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
