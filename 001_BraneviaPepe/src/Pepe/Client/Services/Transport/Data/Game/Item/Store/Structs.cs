// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Store
{
    public enum TEStoreIdentifier
    {
        Crates = 1,
        EnergyRefill = 2,
        Gems = 3,
        Gold = 4,
        ProgressionRewards = 5,
        Tickets = 6,
    }

    public class TStore : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public string Name { get; set; }
        [ThriftField(3)] public int Priority { get; set; }
        [ThriftField(4)] public List<TPrioritizedModelReferenceGroup> ProductReferenceGroupList { get; set; }
        [ThriftField(5)] public TEStoreIdentifier StoreIdentifier { get; set; }
        [ThriftField(6)] public int Version { get; set; }
        [ThriftField(7)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
    }
}
