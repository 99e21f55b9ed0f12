// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;

namespace Pepe.Client.Services.Transport.Alliance
{
    /// <summary>
    /// Alliance structs for joining an alliance by id, removing a member by id and searching by a
    /// text query. The search reply is a list of TSearchAlliance summaries.
    /// </summary>
    public class TJoinAllianceRequest : ThriftStruct
    {
        [ThriftField(1)] public string AllianceId { get; set; }
    }

    public class TKickMemberAllianceRequest : ThriftStruct
    {
        /// <summary>
        /// Only the member's id is carried; no field names the alliance.
        /// </summary>
        [ThriftField(1)] public string MemberToKickId { get; set; }
    }

    public class TListSearchAlliancesResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TSearchAlliance> SearchedAllianceList { get; set; }
    }

    public class TSearchAlliance : ThriftStruct
    {
        [ThriftField(1)] public string Description { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        /// <summary>
        /// MinimumEntryLevel and RequiredTrophies are two separate int limits, one by level and one
        /// by trophies, kept as distinct ids 3 and 9.
        /// </summary>
        [ThriftField(3)] public int MinimumEntryLevel { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public int NumberOfPlayers { get; set; }
        [ThriftField(6)] public string Palette { get; set; }
        [ThriftField(7)] public int PlayerTrophiesSum { get; set; }
        [ThriftField(8)] public TEAlliancePolicy Policy { get; set; }
        [ThriftField(9)] public int RequiredTrophies { get; set; }
        [ThriftField(10)] public string Source { get; set; }
    }

    public class TSearchAllianceRequest : ThriftStruct
    {
        [ThriftField(1)] public string Query { get; set; }
    }
}
