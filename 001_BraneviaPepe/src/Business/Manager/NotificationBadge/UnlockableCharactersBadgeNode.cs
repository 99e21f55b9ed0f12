/*
 * Holds one CharacterUnlockNotificationBadgeNode per character in the given list, in list order,
 * under a null id. An empty list yields no children, and UpdateNode does nothing here.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class UnlockableCharactersBadgeNode : NotificationBadgeNode
    {
        public UnlockableCharactersBadgeNode(List<CharacterDataInfo> characters) : base(null, false)
        {
            for (int i = 0; i < characters.Count; i++)
            {
                AddChild(new CharacterUnlockNotificationBadgeNode(characters[i]));
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
