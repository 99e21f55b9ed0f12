// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Skin
{
    public class TSkin : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public int MaximumInstances { get; set; }
        [ThriftField(3)] public string Name { get; set; }
        [ThriftField(4)] public short RequiredPlayerLevel { get; set; }
    }
}
