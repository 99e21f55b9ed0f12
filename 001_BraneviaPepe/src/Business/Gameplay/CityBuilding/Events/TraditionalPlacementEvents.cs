/*
 * Placement messages: start editing an item, the confirm result, the confirm control's validity
 * and visibility, and focusing the camera on a house.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
	public class EventEdit_StartEdit
	{
		public string ItemId;
	}

	public class BuildingPlacementResultMessage
	{
		public bool HasConfirmed;
	}

	public class PlacementConfirmAttrMessage
	{
		public bool IsValidPosition;
		public bool IsVisible;
	}

    public class FocusCameraOnHouseMessage
    {
        public UnityEngine.GameObject TargetHouse;
    }
}
