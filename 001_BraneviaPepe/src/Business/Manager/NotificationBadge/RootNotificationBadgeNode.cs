/*
 * Forms the top of the notification badge tree by building its three fixed branches once, in the
 * constructor: city builder, home screen and inbox. The facades and task system it receives are
 * only handed on to the first two branches. The root keeps no state of its own, and its UpdateNode
 * override is empty, so it adds no reaction of its own to inventory changes.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class RootNotificationBadgeNode : NotificationBadgeNode
    {
        public RootNotificationBadgeNode(CharacterTaskSystem characterTaskSystem,
                                         BuildingFacade buildingFacade,
                                         GameItemFacade gameItemFacade,
                                         CharacterFacade characterFacade,
                                         DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade,
                                         InventoryFacade inventoryFacade,
                                         BankFacade bankFacade)
        {
            // Child order follows the calls: city builder first, then home screen, then inbox.
            AddChild(new CityBuilderNotificationBadgeNode(characterTaskSystem, buildingFacade, gameItemFacade, characterFacade));
            AddChild(new HomeScreenNotificationBadgeNode(gameItemFacade, characterFacade, dailyGoalsAndQuestsFacade, inventoryFacade, bankFacade));
            AddChild(new InboxNotificationBadgeNode());
        }

        protected override void UpdateNode(List<Business.Gameplay.Inventory.PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
