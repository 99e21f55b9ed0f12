// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.

namespace Pepe.Client.Services.Transport.Data.Game.Item.Store.Log
{
    public enum TEStorePurchaseLogState
    {
        CONFIRMED = 1,
        DELIVERED = 2,
        FAILED = 3,
        REQUESTED = 4,
    }
}
