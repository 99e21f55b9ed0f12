// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Gacha
{
    public class TGachaPrioritization : ThriftStruct
    {
        [ThriftField(1)] public List<TPrioritizedModelReferenceGroup> GachaReferenceGroupList { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string Name { get; set; }
    }
}
