// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Simple
{
    public class TBoolean : ThriftStruct
    {
        [ThriftField(1)] public bool Value { get; set; }
    }
}
