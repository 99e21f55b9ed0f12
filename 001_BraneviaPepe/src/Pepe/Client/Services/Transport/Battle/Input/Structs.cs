// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Battle.Prank.Team;

namespace Pepe.Client.Services.Transport.Battle.Input
{
    public class TBattleInput : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public TEPrankTeam PrankTeam { get; set; }
        [ThriftField(3)] public string SkillId { get; set; }
    }
}
