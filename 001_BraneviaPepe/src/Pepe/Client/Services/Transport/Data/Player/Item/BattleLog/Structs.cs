// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Data.Player.Item.BattleLog
{
    /// <summary>
    /// Describes defense battle records from the game server: three log entry types, each with
    /// character snapshots of both sides and a list of TItemDrop rewards for the defender.
    /// TPlayerCharacterSnapshot is the shared element type of the attacker and defender character
    /// lists. The numbers in ThriftField are the Thrift field IDs that identify each value on the
    /// wire, so these numbers, not the property order, have to match the peer. The three entry
    /// types number the same kinds of fields differently.
    /// </summary>
    public class TPlayerCharacterSnapshot : ThriftStruct
    {
        [ThriftField(1)] public string CharacterItemId { get; set; }
        [ThriftField(2)] public int Level { get; set; }
        [ThriftField(3)] public int Evolution { get; set; }
        [ThriftField(4)] public int Quality { get; set; }
    }

    public class TPlayerCompetitivePlayDefenseLogEntry : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> DefenderReward { get; set; }
        [ThriftField(2)] public List<TPlayerCharacterSnapshot> AttackerCharacters { get; set; }
        [ThriftField(3)] public List<TPlayerCharacterSnapshot> DefenderCharacters { get; set; }
        [ThriftField(4)] public int AttackerLevel { get; set; }
        [ThriftField(5)] public string AttackerName { get; set; }
        [ThriftField(6)] public string AttackerPlayerId { get; set; }
        [ThriftField(7)] public int AttackerTrophies { get; set; }
        [ThriftField(8)] public string BankId { get; set; }
        [ThriftField(9)] public long CreatedOn { get; set; }
        [ThriftField(10)] public int EarnedTrophies { get; set; }
        [ThriftField(11)] public string Id { get; set; }
        [ThriftField(12)] public int NumberOfStars { get; set; }
    }

    /// <summary>
    /// This entry has no trophy fields and no AttackerPlayerId, and its numbering starts with
    /// AttackerLevel at 1. So the same property name has another field ID here: DefenderReward is 5
    /// here and 1 in the other two entry types.
    /// </summary>
    public class TPlayerDefenseLogEntry : ThriftStruct
    {
        [ThriftField(1)] public int AttackerLevel { get; set; }
        [ThriftField(2)] public string AttackerName { get; set; }
        [ThriftField(3)] public string BankId { get; set; }
        [ThriftField(4)] public long CreatedOn { get; set; }
        [ThriftField(5)] public List<TItemDrop> DefenderReward { get; set; }
        [ThriftField(6)] public string Id { get; set; }
        [ThriftField(7)] public int NumberOfStars { get; set; }
        [ThriftField(8)] public List<TPlayerCharacterSnapshot> AttackerCharacters { get; set; }
        [ThriftField(9)] public List<TPlayerCharacterSnapshot> DefenderCharacters { get; set; }
    }

    /// <summary>
    /// Same fields as TPlayerCompetitivePlayDefenseLogEntry except AttackerPlayerId, so every field
    /// after AttackerName is one ID lower. For example, AttackerTrophies is 6 here and 7 there, and
    /// NumberOfStars is 11 here and 12 there.
    /// </summary>
    public class TPlayerQuickPlayDefenseLogEntry : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> DefenderReward { get; set; }
        [ThriftField(2)] public List<TPlayerCharacterSnapshot> AttackerCharacters { get; set; }
        [ThriftField(3)] public List<TPlayerCharacterSnapshot> DefenderCharacters { get; set; }
        [ThriftField(4)] public int AttackerLevel { get; set; }
        [ThriftField(5)] public string AttackerName { get; set; }
        [ThriftField(6)] public int AttackerTrophies { get; set; }
        [ThriftField(7)] public string BankId { get; set; }
        [ThriftField(8)] public long CreatedOn { get; set; }
        [ThriftField(9)] public int EarnedTrophies { get; set; }
        [ThriftField(10)] public string Id { get; set; }
        [ThriftField(11)] public int NumberOfStars { get; set; }
    }
}
