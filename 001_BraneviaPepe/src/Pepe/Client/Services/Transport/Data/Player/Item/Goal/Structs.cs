// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Goal
{
    /// <summary>
    /// Carries a player goal with its progress counters, reset timing, per-store achievement IDs
    /// and TItemDrop rewards. TEGoalState marks whether the goal is available, claimable or
    /// claimed.
    /// </summary>
    public enum TEGoalState
    {
        AVAILABLE = 1,
        CLAIMABLE = 2,
        CLAIMED = 3,
    }

    public class TPlayerGoal : ThriftStruct
    {
        [ThriftField(1)] public string AmazonAchievementId { get; set; }
        [ThriftField(2)] public string AppleAchievementId { get; set; }
        [ThriftField(3)] public string DescriptionText { get; set; }
        [ThriftField(4)] public string GoogleAchievementId { get; set; }
        [ThriftField(5)] public string Id { get; set; }
        [ThriftField(6)] public long LastProgressChangeTimestamp { get; set; }
        [ThriftField(7)] public long NextResetTimestamp { get; set; }
        [ThriftField(8)] public string OptionalButtonLink { get; set; }
        /// <summary>
        /// ProgressCurrent and ProgressRequired are both 64-bit. A goal at 3 of 10 travels as 3 and
        /// 10, and the struct derives no fraction or state from them, so State is sent as its own
        /// field.
        /// </summary>
        [ThriftField(9)] public long ProgressCurrent { get; set; }
        [ThriftField(10)] public long ProgressRequired { get; set; }
        [ThriftField(11)] public TEGoalState State { get; set; }
        [ThriftField(12)] public string TitleText { get; set; }
        [ThriftField(13)] public List<TItemDrop> Rewards { get; set; }
    }
}
