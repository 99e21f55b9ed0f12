/*
 * Roots the city-builder badge tree. It adds one CityBuilderCharacterNotificationBadgeNode for
 * each character that CharacterFacade returns, followed by a single buildings node. It passes a
 * null id to the base, and its UpdateNode is empty.
 */
using System.Collections.Generic;

using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class CityBuilderNotificationBadgeNode : NotificationBadgeNode
    {
        public CityBuilderNotificationBadgeNode(CharacterTaskSystem characterTaskSystem, BuildingFacade buildingFacade, GameItemFacade gameItemFacade, CharacterFacade characterFacade) : base(null, false)
        {
            List<CharacterDataInfo> characters = characterFacade.GetCharactersList();
            // Children are added in the list's order. An empty character list still leaves the
            // buildings child.
            foreach (CharacterDataInfo character in characters)
            {
                AddChild(new CityBuilderCharacterNotificationBadgeNode(character, characterTaskSystem));
            }
			
			// Added once, after all the character nodes, however many characters there are.
			AddChild(new BuildingsNotificationBadgeNode(buildingFacade, gameItemFacade));
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
