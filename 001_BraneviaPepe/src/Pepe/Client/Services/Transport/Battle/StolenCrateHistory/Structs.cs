// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Matchmaking.V1;

namespace Pepe.Client.Services.Transport.Battle.StolenCrateHistory
{
    /// <summary>
    /// Structs for the history of stolen crates. A request by player returns a map from string to
    /// string, and a request by bank and player returns a TThiefInfo that describes both the thief
    /// and the defender.
    /// </summary>
    public class TGetBankStolenCrateHistoryRequest : ThriftStruct
    {
        [ThriftField(1)] public string BankId { get; set; }
        [ThriftField(2)] public string PlayerId { get; set; }
    }

    public class TGetBankStolenCrateHistoryResponse : ThriftStruct
    {
        [ThriftField(1)] public TThiefInfo ThiefInfo { get; set; }
    }

    public class TGetStolenCrateHistoryRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerId { get; set; }
    }

    public class TGetStolenCrateHistoryResponse : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<string, string> StolenCrates { get; set; }
    }

    /// <summary>
    /// The thief's fields (Level, Name, ThiefId, ThiefTitle, Trophies, ThiefDefenders) and the
    /// Defender-prefixed fields are interleaved in alphabetical id order, not grouped by side;
    /// ThiefDefenders reuses the matchmaking defender struct.
    /// </summary>
    public class TThiefInfo : ThriftStruct
    {
        [ThriftField(1)] public string BankRegion { get; set; }
        [ThriftField(2)] public int DefenderLevel { get; set; }
        [ThriftField(3)] public string DefenderName { get; set; }
        [ThriftField(4)] public string DefenderTitle { get; set; }
        [ThriftField(5)] public int DefenderTrophies { get; set; }
        [ThriftField(6)] public int Level { get; set; }
        [ThriftField(7)] public string Name { get; set; }
        [ThriftField(8)] public List<TMatchmakingDefender> ThiefDefenders { get; set; }
        [ThriftField(9)] public string ThiefId { get; set; }
        [ThriftField(10)] public string ThiefTitle { get; set; }
        [ThriftField(11)] public int Trophies { get; set; }
    }
}
