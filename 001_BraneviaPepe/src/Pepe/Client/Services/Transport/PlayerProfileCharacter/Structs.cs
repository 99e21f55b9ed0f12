// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.PlayerProfileCharacter
{
    public class TPlayerProfileCharacter : ThriftStruct
    {
        [ThriftField(1)] public int Evolution { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public int Level { get; set; }
        [ThriftField(4)] public int Quality { get; set; }
    }
}
