// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Thrift.Collections;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank
{
    /// <summary>
    /// Carries a player's bank data and the requests that change it: assigning a crate along with a
    /// set of character IDs, and replacing the bank's defenders. The assign response has no fields.
    /// </summary>
    public class TAssignPlayerCrateToPlayerBankRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerBankId { get; set; }
        /// <summary>
        /// THashSet maps to a Thrift set, so a repeated character ID is held only once. The shared
        /// crate request uses a List for the same role and keeps duplicates.
        /// </summary>
        [ThriftField(2)] public THashSet<string> PlayerCharacterIdSet { get; set; }
        [ThriftField(3)] public string PlayerCrateId { get; set; }
    }

    public class TAssignPlayerCrateToPlayerBankResponse : ThriftStruct
    {
    }

    public class TListPlayerBankResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerBank> PlayerBankList { get; set; }
    }

    public class TPlayerBank : ThriftStruct
    {
        [ThriftField(1)] public string ItemId { get; set; }
        [ThriftField(2)] public string ClientData { get; set; }
        [ThriftField(3)] public bool HadCrateStolen { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public int Level { get; set; }
        [ThriftField(6)] public int Quantity { get; set; }
        /// <summary>
        /// Defenders is a list here, while TUpdatePlayerBankDefendersRequest sends defenders as a
        /// THashSet. A Thrift list and a Thrift set are different wire types.
        /// </summary>
        [ThriftField(7)] public List<string> Defenders { get; set; }
        [ThriftField(8)] public List<string> PlayerCrateSlots { get; set; }
    }

    public class TUpdatePlayerBankDefendersRequest : ThriftStruct
    {
        [ThriftField(1)] public THashSet<string> Defenders { get; set; }
        [ThriftField(2)] public string PlayerBankId { get; set; }
    }
}
