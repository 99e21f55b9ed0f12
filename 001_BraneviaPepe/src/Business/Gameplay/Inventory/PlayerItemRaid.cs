/*
 * Builds a raid item from either of two transport record types that carry the same fields, and
 * keeps its State in step through Copy.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Raid;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A raid of the player, on another player's bank or on a non-player target.
    /// </summary>
    [Serializable]
    public class PlayerItemRaid : PlayerItem
    {
        public EPlayerRaidState State;

        public PlayerItemRaid()
        {
            Type = EPlayerItemType.Raid;
        }

        public PlayerItemRaid(TPlayerRaid obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            // ThriftNames.ToEnum converts the record's state to EPlayerRaidState; both
            // constructors use the same conversion, so either source yields comparable states.
            State = ThriftNames.ToEnum<EPlayerRaidState>(obj.State);
        }

        public PlayerItemRaid(TPlayerNpmtRaid obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            State = ThriftNames.ToEnum<EPlayerRaidState>(obj.State);
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemRaid;
            if (item != null)
            {
                // State is the only raid-specific field, so a raid source updates it and any other
                // source leaves it as it was.
                State = item.State;
            }
        }
    }
}
