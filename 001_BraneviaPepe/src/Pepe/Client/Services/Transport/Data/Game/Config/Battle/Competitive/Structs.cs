// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Battle.Competitive
{
    public class TCompetitivePlayConfig : ThriftStruct
    {
        [ThriftField(1)] public string BattleCostItemId { get; set; }
        [ThriftField(2)] public int BattleCostQuantity { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public int MaxNumberOfDefenders { get; set; }
        [ThriftField(5)] public int MaximumRefreshesBeforeBattle { get; set; }
        [ThriftField(6)] public int MinNumberOfDefenders { get; set; }
        [ThriftField(7)] public string Name { get; set; }
    }
}
