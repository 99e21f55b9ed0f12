// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Mission.Action
{
    /// <summary>
    /// Ids 1 to 13 follow alphabetical property order.
    /// </summary>
    public class TAction : ThriftStruct
    {
        /// <summary>
        /// ActionAllocationPointsCost is an int with no bound set here.
        /// </summary>
        [ThriftField(1)] public int ActionAllocationPointsCost { get; set; }
        [ThriftField(2)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// Duration is a long, so it holds values beyond int range.
        /// </summary>
        [ThriftField(3)] public long Duration { get; set; }
        /// <summary>
        /// HouseMaximumLevel takes id 4 and HouseMinimumLevel id 5, and the struct does not enforce
        /// minimum &lt;= maximum.
        /// </summary>
        [ThriftField(4)] public int HouseMaximumLevel { get; set; }
        [ThriftField(5)] public int HouseMinimumLevel { get; set; }
        [ThriftField(6)] public string Id { get; set; }
        [ThriftField(7)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(8)] public string Name { get; set; }
        [ThriftField(9)] public string OverriddenActionId { get; set; }
        [ThriftField(10)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(11)] public string RewardId { get; set; }
        /// <summary>
        /// Type takes TEActionType, whose members are 1 and 2; an unassigned value reads 0.
        /// </summary>
        [ThriftField(12)] public TEActionType Type { get; set; }
        /// <summary>
        /// WorkerIdList keeps order and duplicates, as any List does.
        /// </summary>
        [ThriftField(13)] public List<string> WorkerIdList { get; set; }
    }

    /// <summary>
    /// Members follow alphabetical name order: MEDIUM is 1 and SHORT 2.
    /// </summary>
    public enum TEActionType
    {
        TE_ACTION_TYPE_MEDIUM = 1,
        TE_ACTION_TYPE_SHORT = 2,
    }
}
