// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Matchmaking.V1
{
    /// <summary>
    /// Describes one matchmaking search result: a list of candidate entries, each with its defender
    /// roster, plus refresh and expiration values. The objects only carry data between the codec
    /// and their callers.
    /// </summary>
    public class TMatchmakingDefender : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public int Evolution { get; set; }
        [ThriftField(3)] public int Level { get; set; }
        [ThriftField(4)] public int Quality { get; set; }
    }

    public class TMatchmakingEntry : ThriftStruct
    {
        [ThriftField(1)] public string ActiveTitle { get; set; }
        [ThriftField(2)] public bool Bot { get; set; }
        [ThriftField(3)] public string CrateIdentifier { get; set; }
        /// <summary>
        /// DefenderList is null in a new instance, so callers should guard before iterating it.
        /// </summary>
        [ThriftField(4)] public List<TMatchmakingDefender> DefenderList { get; set; }
        [ThriftField(5)] public int Level { get; set; }
        [ThriftField(6)] public string MatchmakingId { get; set; }
        [ThriftField(7)] public int MaxTrophiesAwarded { get; set; }
        [ThriftField(8)] public string Name { get; set; }
        /// <summary>
        /// ReadyAtMillis and ResultExpirationTimeout are 64-bit longs, while Trophies and
        /// MaxTrophiesAwarded are 32-bit ints, matching Thrift i64 and i32.
        /// </summary>
        [ThriftField(9)] public long ReadyAtMillis { get; set; }
        [ThriftField(10)] public string TargetId { get; set; }
        [ThriftField(11)] public string TargetRegion { get; set; }
        [ThriftField(12)] public int Trophies { get; set; }
    }

    public class TMatchmakingSearchResult : ThriftStruct
    {
        [ThriftField(1)] public int CurrentSearchRefreshes { get; set; }
        [ThriftField(2)] public List<TMatchmakingEntry> MatchmakingEntryList { get; set; }
        [ThriftField(3)] public long ResultExpirationTimeout { get; set; }
    }
}
