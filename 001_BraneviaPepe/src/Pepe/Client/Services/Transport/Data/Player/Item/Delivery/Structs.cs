// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Delivery
{
    public class THandleDeliveriesResponse : ThriftStruct
    {
    }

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
    }

    public class TPlayerDeliverySlot : ThriftStruct
    {
    }
}
