/*
 * Wraps a delivery-area transport record as a player item: the parameterless constructor sets
 * Type, and the converting constructor chains to it before copying the record's four common
 * fields.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Item.Delivery;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The player's crate delivery area, which holds the delivery slots.
    /// </summary>
    [Serializable]
    public class PlayerItemDeliveryArea : PlayerItem
    {
        public PlayerItemDeliveryArea()
        {
            Type = EPlayerItemType.DeliveryArea;
        }

        public PlayerItemDeliveryArea(TPlayerDeliveryArea obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
        }
    }
}
