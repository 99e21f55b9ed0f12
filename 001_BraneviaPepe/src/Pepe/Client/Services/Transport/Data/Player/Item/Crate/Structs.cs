// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Crate
{
    public class TDiscardPlayerCrateRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerCrateId { get; set; }
    }

    public enum TECrateState
    {
        DISCARDED = 1,
    }

    public class TPlayerCrate : ThriftStruct
    {
    }
}
