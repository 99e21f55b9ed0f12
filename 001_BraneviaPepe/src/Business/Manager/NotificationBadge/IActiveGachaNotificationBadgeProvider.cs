/*
 * Supplies the list of active gacha prioritization items that notification badges draw on.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public interface IActiveGachaNotificationBadgeProvider
    {
        List<PlayerItemGachaPrioritization> GetActiveGachas();
    }
}
