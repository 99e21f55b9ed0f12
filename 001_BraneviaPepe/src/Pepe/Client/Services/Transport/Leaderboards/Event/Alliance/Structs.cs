// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Leaderboards.Event.Alliance
{
    public class TAllianceInfo : ThriftStruct
    {
        [ThriftField(1)] public string Name { get; set; }
        [ThriftField(2)] public string Palette { get; set; }
        [ThriftField(3)] public string Source { get; set; }
    }
}
