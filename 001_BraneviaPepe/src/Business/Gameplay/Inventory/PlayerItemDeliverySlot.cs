/*
 * Turns a delivery-slot transport record into a player item that also carries the stored crate id
 * and the next delivery time, and lets Copy refresh an existing instance from another one.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Item.Delivery;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A crate delivery slot: the player crate id it stores, and when the next crate arrives.
    /// </summary>
    [Serializable]
    public class PlayerItemDeliverySlot : PlayerItem
    {
        public string StoredCrate;
        public long NextDeliveryTime;

        public PlayerItemDeliverySlot()
        {
            Type = EPlayerItemType.DeliverySlot;
        }

        public PlayerItemDeliverySlot(TPlayerDeliverySlot obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            StoredCrate = obj.StoredCrate;
            NextDeliveryTime = obj.NextDeliveryTime;
        }

        /// <summary>
        /// Base fields are copied from any source, but the two slot fields only when src is also a
        /// delivery slot; otherwise they keep their current values.
        /// </summary>
        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemDeliverySlot;
            if (item == null)
            {
                return;
            }

            StoredCrate = item.StoredCrate;
            NextDeliveryTime = item.NextDeliveryTime;
        }
    }
}
