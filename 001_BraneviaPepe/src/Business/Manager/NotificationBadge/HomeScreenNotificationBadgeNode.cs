/*
 * Builds the home screen badge tree once, in the constructor, with one child node per feature
 * added in the order written. The seen badges are loaded once, and the same set goes to the shop,
 * battle modes and profile nodes, so what one records as seen the others see too. The character
 * list is fetched once and shared by the collection and unlockable nodes.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Business.Manager.NotificationBadge.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    /// <summary>
    /// The badges of the home screen: collection, goals and quests, banks, gachas, shop, team,
    /// battle modes, unlockable characters and the player's profile.
    /// </summary>
    public class HomeScreenNotificationBadgeNode : NotificationBadgeNode
    {
        public HomeScreenNotificationBadgeNode(GameItemFacade gameItemFacade, CharacterFacade characterFacade, DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade,
                                               InventoryFacade inventoryFacade, BankFacade bankFacade)
        {
            var seen = NotificationBadgeManager.LoadSeenBadges();
            var characters = characterFacade.GetCharactersList();
            AddChild(new CollectionNotificationBadgeNode(gameItemFacade, characters));
            AddChild(new UnlockableCharactersBadgeNode(characters));
            AddChild(new DailyGoalsAndQuestsNotificationBadgeNode(dailyGoalsAndQuestsFacade));
            AddChild(new BankManagerNotificationBadgeNode(bankFacade));
            AddChild(new GachasNotificationBadgeNode(inventoryFacade, gameItemFacade));
            AddChild(new ShopNotificationBadgeNode(seen));
            AddChild(new AllianceNotificationBadgeNode());
            AddChild(new BattleModesNotificationBadgeNode(seen));
            AddChild(new PlayerProfileNotificationBadgeNode(seen, inventoryFacade));
        }

        /// <summary>
        /// This node only groups its children and reacts to no item change itself.
        /// </summary>
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
