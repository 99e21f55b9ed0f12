/*
 * Groups a character's city-builder badges: an unlockable house, a task ready to start and a task
 * ready to claim. The two task badges share the one CharacterTaskSystem passed in. The node is
 * keyed by the character's game item id, and its own UpdateNode does nothing.
 */
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CityBuilderCharacterNotificationBadgeNode : NotificationBadgeNode
    {
        public CityBuilderCharacterNotificationBadgeNode(CharacterDataInfo character, CharacterTaskSystem characterTaskSystem) : base(character.GameItem.Id, false)
        {
            AddChild(new UnlockableHouseNotificationBadgeNode(character));
            AddChild(new ReadyToStartTaskNotificationBadgeNode(character, characterTaskSystem));
            AddChild(new ReadyToClaimTaskNotificationBadgeNode(character, characterTaskSystem));
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
