// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Counter.Payment
{
    public class TPlayerPaymentCounter : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public long CounterNextReset { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string ItemId { get; set; }
        [ThriftField(5)] public int Quantity { get; set; }
        [ThriftField(6)] public long Value { get; set; }
        [ThriftField(7)] public long ZeroValue { get; set; }
    }
}
