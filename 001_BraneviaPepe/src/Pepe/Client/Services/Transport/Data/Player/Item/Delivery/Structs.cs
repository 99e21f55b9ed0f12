// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Delivery
{
    /// <summary>
    /// Holds the player's delivery data: two list responses wrap delivery areas and delivery slots.
    /// THandleDeliveriesResponse has no fields, so only its arrival carries meaning.
    /// </summary>
    public class THandleDeliveriesResponse : ThriftStruct
    {
    }

    /// <summary>
    /// Each list response has a single field with ID 1. A null list and an empty list are different
    /// states of the property.
    /// </summary>
    public class TListPlayerDeliveryAreaResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerDeliveryArea> PlayerDeliveryAreaList { get; set; }
    }

    public class TListPlayerDeliverySlotResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerDeliverySlot> PlayerDeliverySlotList { get; set; }
    }

    public class TPlayerDeliveryArea : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string ItemId { get; set; }
        [ThriftField(4)] public int Quantity { get; set; }
    }

    public class TPlayerDeliverySlot : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string ItemId { get; set; }
        [ThriftField(4)] public long NextDeliveryTime { get; set; }
        [ThriftField(5)] public int Quantity { get; set; }
        /// <summary>
        /// StoredCrate is a plain string field, so no crate struct is nested inside the slot.
        /// </summary>
        [ThriftField(6)] public string StoredCrate { get; set; }
    }
}
