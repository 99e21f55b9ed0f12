// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Reward
{
    public class TReward : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// GuaranteedItems at id 2 and PossibleItems at id 5 share the TRewardDrop element type but
        /// are separate lists, each null on a new instance.
        /// </summary>
        [ThriftField(2)] public List<TRewardDrop> GuaranteedItems { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public List<TRewardDrop> PossibleItems { get; set; }
        [ThriftField(6)] public short RequiredPlayerLevel { get; set; }
    }

    /// <summary>
    /// MaxAmount at id 3 and MinAmount at id 4 are separate i32 values; nothing here requires
    /// MinAmount to be at most MaxAmount.
    /// </summary>
    public class TRewardDrop : ThriftStruct
    {
        /// <summary>
        /// IsSpecial is a plain flag and is false on a new instance.
        /// </summary>
        [ThriftField(1)] public bool IsSpecial { get; set; }
        [ThriftField(2)] public string ItemId { get; set; }
        [ThriftField(3)] public int MaxAmount { get; set; }
        [ThriftField(4)] public int MinAmount { get; set; }
    }
}
