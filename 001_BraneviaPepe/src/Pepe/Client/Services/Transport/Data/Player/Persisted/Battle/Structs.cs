// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Persisted.Battle
{
    public class TCompetitivePlayDefenseLogEntry : ThriftStruct
    {
    }

    public class TPlayerCharacterSnapshot : ThriftStruct
    {
        [ThriftField(1)] public string CharacterItemId { get; set; }
        [ThriftField(2)] public int Level { get; set; }
        [ThriftField(3)] public int Evolution { get; set; }
        [ThriftField(4)] public int Quality { get; set; }
    }

    public class TPlayerDefenseLogList : ThriftStruct
    {
        [ThriftField(1)] public List<TCompetitivePlayDefenseLogEntry> CompetitivePlayDefenseLogEntryList { get; set; }
    }
}
