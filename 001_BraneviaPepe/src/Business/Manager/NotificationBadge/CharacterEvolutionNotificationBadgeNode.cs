/*
 * Leaf badge for one character, keyed by its game item id, that shows 1 while the character can
 * evolve; the value is recomputed at construction and on each UpdateNode.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CharacterEvolutionNotificationBadgeNode: NotificationBadgeNode
    {
        /// <summary>
        /// Its CanEvolve flag is read again on every update.
        /// </summary>
        private readonly CharacterDataInfo _characterDataInfo;

        public CharacterEvolutionNotificationBadgeNode(CharacterDataInfo characterDataInfo) 
            : base(characterDataInfo.GameItem.Id)
        {
            _characterDataInfo = characterDataInfo;
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
           UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            // The flag maps straight to 1 or 0.
            _notificationValue = _characterDataInfo.CanEvolve ? 1 : 0;
        }
    }
}
