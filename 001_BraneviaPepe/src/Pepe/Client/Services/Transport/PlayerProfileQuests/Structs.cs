// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.PlayerProfileQuests
{
    public class TPlayerProfileQuests : ThriftStruct
    {
        [ThriftField(1)] public int CompletedCount { get; set; }
        [ThriftField(2)] public string LatestCompletedTitle { get; set; }
    }
}
