/*
 * Sets a character's badge to 1 while CanUnlock is true and to 0 otherwise. The value is computed
 * at construction and again on every UpdateNode call, whatever items were added or removed.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Inventory;

using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CharacterUnlockNotificationBadgeNode : NotificationBadgeNode
    {
        private readonly CharacterDataInfo _characterDataInfo;

        /// <summary>
        /// Keyed by the character's game item id, the same id its sibling character badge nodes
        /// pass to the base.
        /// </summary>
        public CharacterUnlockNotificationBadgeNode(CharacterDataInfo characterDataInfo) : base(characterDataInfo.GameItem.Id, false)
        {
            _characterDataInfo = characterDataInfo;
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            // The new and removed item lists are ignored; only the character's CanUnlock flag
            // decides the value.
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            _notificationValue = _characterDataInfo.CanUnlock ? 1 : 0;
        }
    }
}
