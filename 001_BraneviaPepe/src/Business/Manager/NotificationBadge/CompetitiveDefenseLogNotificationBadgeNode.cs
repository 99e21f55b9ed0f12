/*
 * Shows a badge of 1 while BattleLogFacade reports a competitive-play defense log and 0 otherwise.
 * The value is checked at construction and rechecked on every UpdateNode call.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CompetitiveDefenseLogNotificationBadgeNode : NotificationBadgeNode
    {

        public CompetitiveDefenseLogNotificationBadgeNode() : base(null, false)
        {
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            // The facade is resolved on each call through ServiceFactory rather than stored, so
            // the node holds no facade reference between updates.
            BattleLogFacade battleLogFacade = ServiceFactory.Instance.Resolve<BattleLogFacade>();
            _notificationValue = battleLogFacade.HasCompetitivePlayDefenseLog() ? 1 : 0;
        }
    }
}
