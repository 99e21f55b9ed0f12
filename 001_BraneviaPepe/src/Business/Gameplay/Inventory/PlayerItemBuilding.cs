/*
 * Base for building items: it sets the item type to Building and adds the building subtype and
 * level, which Copy takes from another building.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A building the player owns, at its level.
    /// </summary>
    [Serializable]
    public class PlayerItemBuilding : PlayerItem
    {
        public Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype SubType;
        public int Level;

        public PlayerItemBuilding()
        {
            Type = EPlayerItemType.Building;
        }

        /// <summary>
        /// Subtype and level come over only from another building; other sources update only the
        /// base fields.
        /// </summary>
        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemBuilding;
            if (item == null)
            {
                return;
            }

            SubType = item.SubType;
            Level = item.Level;
        }
    }
}
