// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Store
{
    /// <summary>
    /// Values run 1 to 23 in name order rather than by meaning, and the last four names are aliases
    /// of earlier values.
    /// </summary>
    public enum TEStoreIdentifier
    {
        BUILDINGS = 1,
        CRATES = 2,
        GEMS = 3,
        GENERIC_STORE_1 = 4,
        /// <summary>
        /// GENERIC_STORE_10 is 5 and GENERIC_STORE_2 is 6, so the number after the name is not the
        /// wire value.
        /// </summary>
        GENERIC_STORE_10 = 5,
        GENERIC_STORE_2 = 6,
        GENERIC_STORE_3 = 7,
        GENERIC_STORE_4 = 8,
        GENERIC_STORE_5 = 9,
        GENERIC_STORE_6 = 10,
        GENERIC_STORE_7 = 11,
        GENERIC_STORE_8 = 12,
        GENERIC_STORE_9 = 13,
        GOLD = 14,
        LEAGUE = 15,
        LIVEOPS_BUILDINGS = 16,
        OFFERWALL_HUB = 17,
        POTIONS = 18,
        SPECIAL_OFFER = 19,
        TICKETS = 20,
        TOON = 21,
        EnergyRefill = 22,
        ProgressionRewards = 23,
        /// <summary>
        /// Crates, Gems, Gold and Tickets equal CRATES, GEMS, GOLD and TICKETS, so a switch cannot
        /// list both names of a pair as separate cases, and ToString on such a value may return
        /// either name.
        /// </summary>
        Crates = CRATES,
        Gems = GEMS,
        Gold = GOLD,
        Tickets = TICKETS,
    }

    public class TStore : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public string Name { get; set; }
        /// <summary>
        /// Priority and Version are plain i32 values; this struct does not sort or compare stores
        /// by them.
        /// </summary>
        [ThriftField(3)] public int Priority { get; set; }
        [ThriftField(4)] public List<TPrioritizedModelReferenceGroup> ProductReferenceGroupList { get; set; }
        [ThriftField(5)] public TEStoreIdentifier StoreIdentifier { get; set; }
        [ThriftField(6)] public int Version { get; set; }
        [ThriftField(7)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
    }
}
