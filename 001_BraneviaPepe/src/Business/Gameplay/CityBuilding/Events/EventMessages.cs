/*
 * Messages for a tap on an item at a screen point and for selecting a character by item id.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class EventTapping
    {
        public Vector2 ScreenCoord;
        public string ItemId;
    }
	public class CityBuilderCharacterSelectedMessage
	{
		public string ItemId;
	}
}
