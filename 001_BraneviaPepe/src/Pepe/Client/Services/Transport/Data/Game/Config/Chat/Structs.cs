// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Chat
{
    public class TPusherConfig : ThriftStruct
    {
        [ThriftField(1)] public string AppKey { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string Name { get; set; }
    }
}
