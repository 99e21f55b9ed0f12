// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.PlayerProfileRequest
{
    public class TPlayerProfileRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerIdentifier { get; set; }
    }
}
