/*
 * Holds a house building item with its Coord in the player's city. Copy takes the coordinate from
 * another house, and the other fields through the building and base copies.
 */
using System;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A house of the player's city, placed at Coord.
    /// </summary>
    [Serializable]
    public class PlayerItemBuildingHouse : PlayerItemBuilding
    {
        public Coord Coord;

        public PlayerItemBuildingHouse()
        {
            SubType = Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype.House;
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemBuildingHouse;
            if (item != null)
            {
                Coord = item.Coord;
            }
        }
    }
}
