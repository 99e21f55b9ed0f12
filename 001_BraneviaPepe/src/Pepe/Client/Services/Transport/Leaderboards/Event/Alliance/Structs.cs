// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Leaderboards.Event;

namespace Pepe.Client.Services.Transport.Leaderboards.Event.Alliance
{
    /// <summary>
    /// Holds an alliance's display info, plus the request and response for individual contributions
    /// in an alliance event instance. The response lists competitors as
    /// TLeaderboardEventPlayerInformation entries.
    /// </summary>
    public class TAllianceInfo : ThriftStruct
    {
        [ThriftField(1)] public string Name { get; set; }
        [ThriftField(2)] public string Palette { get; set; }
        [ThriftField(3)] public string Source { get; set; }
    }

    public class TGetAllianceIndividualContributionRequest : ThriftStruct
    {
        [ThriftField(1)] public string AllianceId { get; set; }
        [ThriftField(2)] public string InstanceId { get; set; }
        /// <summary>
        /// Count is an i32 sent as set. Nothing here bounds it, so a zero or negative value goes
        /// out unchanged.
        /// </summary>
        [ThriftField(3)] public int Count { get; set; }
    }

    public class TGetAllianceIndividualContributionResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TLeaderboardEventPlayerInformation> Competitors { get; set; }
    }
}
