// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Matchmaking.V1;

namespace Pepe.Client.Services.Transport.Battle.Quickplay
{
    public class TGetQuickPlayTargetResponse : ThriftStruct
    {
        [ThriftField(1)] public TMatchmakingEntry Target { get; set; }
    }
}
