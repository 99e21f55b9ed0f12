// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Raid
{
    /// <summary>
    /// Describes a player's raid items. TEPlayerRaidState gives a raid's states, and TPlayerRaid
    /// and TPlayerNpmtRaid carry the same five fields under different field IDs. The list response
    /// holds only TPlayerRaid.
    /// </summary>
    public enum TEPlayerRaidState
    {
        /// <summary>
        /// Members are numbered 1 to 5 in alphabetical order of their names, and 0 names no member.
        /// </summary>
        ATTACKED_LOSE = 1,
        ATTACKED_WIN = 2,
        ENDED = 3,
        PRE_BATTLE = 4,
        STARTED = 5,
    }

    public class TListPlayerRaidResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerRaid> PlayerRaidList { get; set; }
    }

    /// <summary>
    /// State is field 1 here and field 5 in TPlayerRaid. The properties match, but the two types
    /// are not interchangeable on the wire.
    /// </summary>
    public class TPlayerNpmtRaid : ThriftStruct
    {
        [ThriftField(1)] public TEPlayerRaidState State { get; set; }
        [ThriftField(2)] public string ClientData { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string ItemId { get; set; }
        [ThriftField(5)] public int Quantity { get; set; }
    }

    public class TPlayerRaid : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string ItemId { get; set; }
        [ThriftField(4)] public int Quantity { get; set; }
        [ThriftField(5)] public TEPlayerRaidState State { get; set; }
    }
}
