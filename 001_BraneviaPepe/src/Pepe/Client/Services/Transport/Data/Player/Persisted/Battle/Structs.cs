// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;

namespace Pepe.Client.Services.Transport.Data.Player.Persisted.Battle
{
    public class TPlayerDefenseLogList : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerCompetitivePlayDefenseLogEntry> CompetitivePlayDefenseLogEntryList { get; set; }
    }
}
