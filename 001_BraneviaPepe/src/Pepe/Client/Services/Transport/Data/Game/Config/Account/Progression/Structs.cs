// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Account.Progression
{
    public class TAccountProgression : ThriftStruct
    {
        [ThriftField(1)] public string ActionPointsCurveReference { get; set; }
        [ThriftField(2)] public string BattleEnergyCurveReference { get; set; }
        [ThriftField(3)] public string CampaignEnergyCurveReference { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public string Name { get; set; }
        [ThriftField(6)] public string RewardedLevelCurveReference { get; set; }
    }
}
