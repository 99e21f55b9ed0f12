// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.SoloCrate
{
    public class TClaimSoloCrateTierRequest : ThriftStruct
    {
        [ThriftField(1)] public string TierId { get; set; }
    }

    public class TClaimSoloCrateTierResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> DroppedItems { get; set; }
    }

    public class TGetSoloCrateStatusResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TSoloCrateTier> AvailableTiers { get; set; }
        [ThriftField(2)] public TPlayerSoloCrateStatus PlayerSoloCrateStatus { get; set; }
    }

    public class TPlayerSoloCrateStatus : ThriftStruct
    {
        [ThriftField(1)] public List<string> ClaimedTiers { get; set; }
        [ThriftField(2)] public int CurrentStars { get; set; }
        [ThriftField(3)] public long NextReset { get; set; }
        [ThriftField(4)] public int StartingLevel { get; set; }
    }

    public class TSoloCrateTier : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string Identifier { get; set; }
        [ThriftField(3)] public int Priority { get; set; }
        [ThriftField(4)] public int RequiredStars { get; set; }
        [ThriftField(5)] public string RewardReference { get; set; }
    }
}
