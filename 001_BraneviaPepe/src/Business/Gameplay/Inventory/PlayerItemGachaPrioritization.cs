/*
 * Builds the player's gacha groups from a transport record, resolving each reference group against
 * the gacha models passed in, and lets Copy take over another instance's groups.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;
using Pepe.Client.Services.Transport.Data.Player.Config.Gacha;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The gachas offered to the player, in prioritized groups.
    /// </summary>
    [Serializable]
    public class PlayerItemGachaPrioritization : PlayerItem
    {
        /// <summary>
        /// Starts empty, so an item whose record has no group list still exposes an empty list
        /// rather than null.
        /// </summary>
        public List<PrioritizedModelReferenceGroup> GachaPrioritizedModelGroups = new List<PrioritizedModelReferenceGroup>();

        public PlayerItemGachaPrioritization()
        {
            Type = EPlayerItemType.Gacha;
        }

        public PlayerItemGachaPrioritization(TPlayerGachaPrioritization obj, List<GIModel> gachas) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            if (obj.GachaReferenceGroupList != null)
            {
                // Each record group becomes one PrioritizedModelReferenceGroup, in the same order,
                // and the same gachas list is handed to every group.
                for (int i = 0; i < obj.GachaReferenceGroupList.Count; i++)
                {
                    GachaPrioritizedModelGroups.Add(new PrioritizedModelReferenceGroup(obj.GachaReferenceGroupList[i], gachas));
                }
            }
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemGachaPrioritization;
            if (item != null)
            {
                // The list itself is shared, not copied, so later changes made through either item
                // are seen by both.
                GachaPrioritizedModelGroups = item.GachaPrioritizedModelGroups;
            }
        }
    }
}
