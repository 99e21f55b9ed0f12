/*
 * Pairs a character inventory item with the mission PlayerAction it belongs to.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Mission;

namespace Branevia.Pepe.Business.UI.UIMessages
{
	public struct CharacterCollectPrizeMessage
	{
		public PlayerItemCharacter CharacterItem;
		public PlayerAction        Action;
	}
}
