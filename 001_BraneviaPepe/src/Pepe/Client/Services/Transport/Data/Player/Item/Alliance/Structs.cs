// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Alliance
{
    /// <summary>
    /// Pairs a live-ops event identifier string with a TPlayerScore list; a new instance holds null
    /// in the list.
    /// </summary>
    public class TAllianceEvent : ThriftStruct
    {
        [ThriftField(1)] public string LiveOpsEventIdentifier { get; set; }
        [ThriftField(2)] public List<TPlayerScore> PlayersScore { get; set; }
    }

    /// <summary>
    /// Role at id 6 uses TERoleInAlliance, and Level and Trophies are i32 values.
    /// </summary>
    public class TAlliancePlayer : ThriftStruct
    {
        [ThriftField(1)] public string ActiveTitle { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public int Level { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public int Trophies { get; set; }
        [ThriftField(6)] public TERoleInAlliance Role { get; set; }
    }

    /// <summary>
    /// Only policies 1 and 2 exist; the 0 of a default value matches neither.
    /// </summary>
    public enum TEAlliancePolicy
    {
        TIE_INVITE = 1,
        TIE_OPEN = 2,
    }

    /// <summary>
    /// Roles 1 to 4 follow name order, so TIRIA_OFFICER is 3 and TIRIA_REQUESTER is 4; compare
    /// roles by name, not by number, since the numbering is alphabetical.
    /// </summary>
    public enum TERoleInAlliance
    {
        TIRIA_LEADER = 1,
        TIRIA_MEMBER = 2,
        TIRIA_OFFICER = 3,
        TIRIA_REQUESTER = 4,
    }

    /// <summary>
    /// As with the roles, states 1 to 4 are numbered by name, so TIA_NEW is 4, after TIA_LEFT.
    /// </summary>
    public enum TEStateInAlliance
    {
        TIA_JOINED = 1,
        TIA_KICKED = 2,
        TIA_LEFT = 3,
        TIA_NEW = 4,
    }

    public class TListPlayerAllianceResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerAlliance> PlayerAllianceList { get; set; }
    }

    /// <summary>
    /// State at id 12 is a TEStateInAlliance, while Events and Players at ids 13 and 14 follow it
    /// outside name order.
    /// </summary>
    public class TPlayerAlliance : ThriftStruct
    {
        [ThriftField(1)] public string AllianceId { get; set; }
        [ThriftField(2)] public string ClientData { get; set; }
        [ThriftField(3)] public string Description { get; set; }
        [ThriftField(4)] public string FlagPaletteId { get; set; }
        [ThriftField(5)] public string FlagSourceId { get; set; }
        [ThriftField(6)] public string Id { get; set; }
        [ThriftField(7)] public string ItemId { get; set; }
        /// <summary>
        /// MinimumEntryLevel and MinimumTrophyCount are plain i32 values; no check against a
        /// player's level or trophies happens here.
        /// </summary>
        [ThriftField(8)] public int MinimumEntryLevel { get; set; }
        [ThriftField(9)] public int MinimumTrophyCount { get; set; }
        [ThriftField(10)] public string Name { get; set; }
        [ThriftField(11)] public int Quantity { get; set; }
        [ThriftField(12)] public TEStateInAlliance State { get; set; }
        [ThriftField(13)] public List<TAllianceEvent> Events { get; set; }
        [ThriftField(14)] public List<TAlliancePlayer> Players { get; set; }
    }

    /// <summary>
    /// Score at id 4 is an i32 next to Level, while Id and Name are strings.
    /// </summary>
    public class TPlayerScore : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public int Level { get; set; }
        [ThriftField(3)] public string Name { get; set; }
        [ThriftField(4)] public int Score { get; set; }
    }
}
