// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Title
{
    public class TChangePlayerActiveTitleRequest : ThriftStruct
    {
        [ThriftField(1)] public string NewTitle { get; set; }
        [ThriftField(2)] public string PlayerId { get; set; }
    }
}
