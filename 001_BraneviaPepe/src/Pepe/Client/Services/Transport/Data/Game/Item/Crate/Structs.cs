// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Crate
{
    /// <summary>
    /// Ids 1 to 10 follow alphabetical property order.
    /// </summary>
    public class TCrate : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        /// <summary>
        /// Rarity is a TECrateRarity enum, kept apart from the free-string Tier at id 9.
        /// </summary>
        [ThriftField(5)] public TECrateRarity Rarity { get; set; }
        [ThriftField(6)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(7)] public string RewardReference { get; set; }
        /// <summary>
        /// StealingBonusPercentage is the only double among these structs, so equality comparisons
        /// on it are subject to floating-point rounding.
        /// </summary>
        [ThriftField(8)] public double StealingBonusPercentage { get; set; }
        [ThriftField(9)] public string Tier { get; set; }
        /// <summary>
        /// TimeToOpenMillis is a long, so values past int range such as 3000000000 fit.
        /// </summary>
        [ThriftField(10)] public long TimeToOpenMillis { get; set; }
    }

    /// <summary>
    /// Rarities are numbered by alphabetical name, DIAMOND 1 to WOOD 4, so sorting by number sorts
    /// by name only.
    /// </summary>
    public enum TECrateRarity
    {
        DIAMOND = 1,
        GOLD = 2,
        SILVER = 3,
        WOOD = 4,
    }
}
