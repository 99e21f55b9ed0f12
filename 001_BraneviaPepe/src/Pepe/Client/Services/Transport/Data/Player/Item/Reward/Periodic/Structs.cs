// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward.Periodic;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic
{
    /// <summary>
    /// Lists a player's scheduled periodic rewards and defines the request that executes one,
    /// identified by its PeriodicRewardTypeId.
    /// </summary>
    public class TExecuteScheduledPeriodicRewardRequest : ThriftStruct
    {
        [ThriftField(1)] public string PeriodicRewardTypeId { get; set; }
    }

    public class TListScheduledPeriodicRewardResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TScheduledPeriodicReward> ScheduledPeriodicRewardList { get; set; }
    }

    public class TScheduledPeriodicReward : ThriftStruct
    {
        [ThriftField(1)] public string ItemId { get; set; }
        [ThriftField(2)] public long LastUpdate { get; set; }
        [ThriftField(3)] public int Quantity { get; set; }
        /// <summary>
        /// CustomPeriodicReward nests a TPeriodicReward from the game-side periodic reward
        /// namespace. It is encoded as a struct field inside this one.
        /// </summary>
        [ThriftField(4)] public TPeriodicReward CustomPeriodicReward { get; set; }
        [ThriftField(5)] public string ClientData { get; set; }
        [ThriftField(6)] public string Id { get; set; }
    }
}
