// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Alliance;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using Pepe.Client.Services.Transport.PlayerProfileCharacter;
using Pepe.Client.Services.Transport.PlayerProfilePvp;
using Pepe.Client.Services.Transport.PlayerProfileQuests;

namespace Pepe.Client.Services.Transport.PlayerProfileResponse
{
    public class TPlayerProfile : ThriftStruct
    {
        [ThriftField(1)] public TAlliance Alliance { get; set; }
        [ThriftField(2)] public List<TPlayerProfileCharacter> Characters { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public TLeague League { get; set; }
        [ThriftField(5)] public int Level { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        [ThriftField(7)] public TPlayerProfilePvp Pvp { get; set; }
        [ThriftField(8)] public TPlayerProfileQuests Quests { get; set; }
        [ThriftField(9)] public string Title { get; set; }
    }

    public class TPlayerProfileResponse : ThriftStruct
    {
        [ThriftField(1)] public TPlayerProfile PlayerProfile { get; set; }
    }
}
