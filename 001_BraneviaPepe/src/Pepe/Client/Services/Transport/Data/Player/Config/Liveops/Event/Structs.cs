// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event
{
    /// <summary>
    /// Only Claimed = 1 is named, so a ClaimState at its C# default of 0 has no name.
    /// </summary>
    public enum TEAllianceCrateClaimState
    {
        Claimed = 1,
    }

    /// <summary>
    /// The three list responses each wrap one list at id 1 and differ only in element type.
    /// </summary>
    public class TListPlayerAllianceCrateLiveOpsEventResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerAllianceCrateLiveOpsEvent> PlayerAllianceCrateLiveOpsEventList { get; set; }
    }

    public class TListPlayerCrateInjectionLiveOpsEventResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerCrateInjectionLiveOpsEvent> PlayerCrateInjectionLiveOpsEventList { get; set; }
    }

    public class TListPlayerLiveOpsEventResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerLiveOpsEvent> PlayerLiveOpsEventList { get; set; }
    }

    /// <summary>
    /// Ids 1 to 8 match the other two player event structs exactly; ClaimState at id 9 is the only
    /// addition.
    /// </summary>
    public class TPlayerAllianceCrateLiveOpsEvent : ThriftStruct
    {
        /// <summary>
        /// ClaimDate, EndDate, StartDate and StartedDate are i64 values; this struct fixes neither
        /// their unit nor their epoch.
        /// </summary>
        [ThriftField(1)] public long ClaimDate { get; set; }
        [ThriftField(2)] public long EndDate { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string LiveopsEventId { get; set; }
        /// <summary>
        /// PreviewDelta is an i64 kept apart from the dates; how it combines with StartDate is not
        /// set here.
        /// </summary>
        [ThriftField(5)] public long PreviewDelta { get; set; }
        [ThriftField(6)] public long StartDate { get; set; }
        [ThriftField(7)] public long StartedDate { get; set; }
        [ThriftField(8)] public TELiveOpsEventState State { get; set; }
        [ThriftField(9)] public TEAllianceCrateClaimState ClaimState { get; set; }
    }

    /// <summary>
    /// Same ids and types as TPlayerLiveOpsEvent below, so the two have the same wire layout; only
    /// the class differs.
    /// </summary>
    public class TPlayerCrateInjectionLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public long ClaimDate { get; set; }
        [ThriftField(2)] public long EndDate { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string LiveopsEventId { get; set; }
        [ThriftField(5)] public long PreviewDelta { get; set; }
        [ThriftField(6)] public long StartDate { get; set; }
        [ThriftField(7)] public long StartedDate { get; set; }
        [ThriftField(8)] public TELiveOpsEventState State { get; set; }
    }

    /// <summary>
    /// This is the base layout shared by the three player event structs, with LiveopsEventId at id
    /// 4 separate from the struct's own Id at id 3.
    /// </summary>
    public class TPlayerLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public long ClaimDate { get; set; }
        [ThriftField(2)] public long EndDate { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string LiveopsEventId { get; set; }
        [ThriftField(5)] public long PreviewDelta { get; set; }
        [ThriftField(6)] public long StartDate { get; set; }
        [ThriftField(7)] public long StartedDate { get; set; }
        [ThriftField(8)] public TELiveOpsEventState State { get; set; }
    }
}
