// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Character.Group
{
    public class TCharacterGroup : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public int MaximumInstances { get; set; }
        [ThriftField(3)] public List<string> MemberIds { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public short RequiredPlayerLevel { get; set; }
    }
}
