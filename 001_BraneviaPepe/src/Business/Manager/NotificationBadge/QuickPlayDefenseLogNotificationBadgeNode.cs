/*
 * Badges the quick-play defense log: the value is 1 when the battle log facade reports such a log
 * and 0 otherwise, and it is set at construction and on every update.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class QuickPlayDefenseLogNotificationBadgeNode : NotificationBadgeNode
    {
        public QuickPlayDefenseLogNotificationBadgeNode()
            : base(null, false, 0)
        {
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            // The item lists are ignored, and the facade is queried again each time.
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            _notificationValue = ServiceFactory.Instance.Resolve<BattleLogFacade>().HasQuickPlayDefenseLog() ? 1 : 0;
        }
    }
}
