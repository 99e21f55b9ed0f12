/*
 * Leaf badge for one campaign stage, created with AutoReset on; its Active flag is taken from the
 * saved badge state set.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.Campaign
{
    public class StageNotificationBadgeNode: NotificationBadgeNode
    {
        private readonly StageInfo _stageInfo;

        public StageNotificationBadgeNode(StageInfo stageInfo, HashSet<string> savedBadgeState)
            :base(stageInfo.StageId, true)
        {
            _stageInfo = stageInfo;
            // A stage whose id is in the saved set starts inactive and so reports 0.
            Active = !savedBadgeState.Contains(stageInfo.StageId);
            // Passes nulls because this override ignores both arguments.
            UpdateNode(null, null);
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            // Shows 1 for an enabled stage with a MaximumStarCount of 0 or less; an enabled stage
            // with 0 gives 1, and one with 3 gives 0.
            _notificationValue = (_stageInfo.Status.Enabled && (_stageInfo.MaximumStarCount <= 0)) ? 1 : 0;
        }
    }
}
