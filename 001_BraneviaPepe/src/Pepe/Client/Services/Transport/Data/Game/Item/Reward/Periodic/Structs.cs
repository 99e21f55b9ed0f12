// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Reward.Periodic
{
    /// <summary>
    /// Amount, Cap and FirstAmount are i32 and Period is an i64; this struct does not set their
    /// units or how they combine.
    /// </summary>
    public class TPeriodicReward : ThriftStruct
    {
        [ThriftField(1)] public int Amount { get; set; }
        [ThriftField(2)] public int Cap { get; set; }
        [ThriftField(3)] public int FirstAmount { get; set; }
        [ThriftField(4)] public long Period { get; set; }
        /// <summary>
        /// ItemId is the only string here and takes id 5 after Period, outside name order.
        /// </summary>
        [ThriftField(5)] public string ItemId { get; set; }
    }

    public class TPeriodicRewardType : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string Name { get; set; }
        /// <summary>
        /// Embeds a whole TPeriodicReward as a nested struct at id 4 rather than a reference
        /// string.
        /// </summary>
        [ThriftField(4)] public TPeriodicReward PeriodicReward { get; set; }
        [ThriftField(5)] public short RequiredPlayerLevel { get; set; }
    }
}
