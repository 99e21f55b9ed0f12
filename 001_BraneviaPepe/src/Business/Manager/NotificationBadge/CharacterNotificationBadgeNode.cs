/*
 * Groups four badges for one character as children: quality, evolution, unlock and level-up. The
 * node is keyed by the character's game item id and marks itself a filter node. Its own UpdateNode
 * does nothing.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CharacterNotificationBadgeNode : NotificationBadgeNode
    {
        public CharacterNotificationBadgeNode(CharacterDataInfo characterDataInfo, GameItemFacade gameItemFacade) : base(characterDataInfo.GameItem.Id, false)
        {
            _isFilterNode = true;
            AddChild(new CharacterQualityNotificationBadgeNode(characterDataInfo));
            AddChild(new CharacterEvolutionNotificationBadgeNode(characterDataInfo));
            AddChild(new CharacterUnlockNotificationBadgeNode(characterDataInfo));
            // The GameItemFacade is used only by the level-up child, which loads the potion list
            // from it.
            AddChild(new CharacterLevelUpNotificationBadgeNode(gameItemFacade, characterDataInfo));
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
