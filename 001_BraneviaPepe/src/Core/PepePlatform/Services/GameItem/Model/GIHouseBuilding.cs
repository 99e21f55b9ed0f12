/*
 * Turns a transport house record into a building item with a default map coordinate and a list of
 * owner ids. The constructor passes common data, including related regions, to GIBuilding. Copy
 * takes the house-specific fields from another house and then calls the base copy.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Pepe.Client.Services.Transport.Data.Game.Item.Placeable.Building.House;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [System.Serializable]
    public class GIHouseBuilding : GIBuilding
    {
        public Coord DefaultCoord;

        public GIHouseBuilding(THouse obj)
        : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.RelatedRegionList, obj.AssetsMap)
        {
            // The X and Z values of the record become the coordinate's two components.
            DefaultCoord = new Coord(obj.CoordX, obj.CoordZ);

            OwnerIds = obj.OwnerIds;
        }

        public override EBuildingSubtype SubType
        {
            get { return EBuildingSubtype.House; }
        }

        public override GameItemType Type
        {
            get { return GameItemType.BuildingHouse; }
        }

        public List<string> OwnerIds { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GIHouseBuilding item = newItem as GIHouseBuilding;

            if (item != null)
            {
                // The owner list is shared with the source item.
                OwnerIds = item.OwnerIds;
                DefaultCoord = item.DefaultCoord;
                base.Copy(item);
            }
        }
    }
}
