/*
 * Holds the tags of completed tutorial groups, converted from a tutorial-config transport record,
 * and refreshes them through Copy.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Config.Tutorial;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The player's tutorial configuration: the tags of the tutorial groups already completed.
    /// </summary>
    [Serializable]
    public class PlayerItemTutorialConfig : PlayerItem
    {
        public List<string> CompletedGroupTags = new List<string>();

        public PlayerItemTutorialConfig()
        {
            Type = EPlayerItemType.PlayerTutorialConfiguration;
        }

        public PlayerItemTutorialConfig(TPlayerTutorialConfig obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            // A null tag list in the record becomes an empty list, and a present one is copied, so
            // later changes to the record do not reach this item.
            CompletedGroupTags = obj.CompletedGroupTags != null ? new List<string>(obj.CompletedGroupTags) : new List<string>();
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemTutorialConfig;
            if (item != null)
            {
                // Here the source's list is shared rather than copied.
                CompletedGroupTags = item.CompletedGroupTags;
            }
        }
    }
}
