// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.

namespace Pepe.Client.Services.Transport.Battle.Prank.Team
{
    public enum TEPrankTeam
    {
        NONE = 1,
        TEAM1 = 2,
        TEAM2 = 3,
    }
}
