// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage
{
    /// <summary>
    /// Ids 1 to 17 follow alphabetical property order and Defenders takes id 18 outside it; a new
    /// field needs an unused id so existing ids keep their meaning.
    /// </summary>
    public class TStage : ThriftStruct
    {
        /// <summary>
        /// AllowedCompletionsInPeriod is an int with no bound here, so zero and negative values are
        /// representable.
        /// </summary>
        [ThriftField(1)] public int AllowedCompletionsInPeriod { get; set; }
        [ThriftField(2)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// BattleCost is a plain int; nothing here rejects negative values.
        /// </summary>
        [ThriftField(3)] public int BattleCost { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public string InitialRewardHashReference { get; set; }
        [ThriftField(6)] public string InitialRewardReference { get; set; }
        [ThriftField(7)] public string InjectedSkill { get; set; }
        [ThriftField(8)] public bool IsAutoWinEnabled { get; set; }
        /// <summary>
        /// Keys and values are plain strings; reading an absent key with the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        [ThriftField(9)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(10)] public string Name { get; set; }
        [ThriftField(11)] public int RefreshCost { get; set; }
        [ThriftField(12)] public string RelatedRegion { get; set; }
        [ThriftField(13)] public List<string> RequiredCharacters { get; set; }
        /// <summary>
        /// RequiredPlayerLevel is a short at id 14, so it holds at most 32767.
        /// </summary>
        [ThriftField(14)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(15)] public int StartCountToNextStage { get; set; }
        [ThriftField(16)] public string SubsequentHashReference { get; set; }
        [ThriftField(17)] public string SubsequentRewardReference { get; set; }
        /// <summary>
        /// Ordered list of TStageDefender entries; Thrift lists keep element order, so defender
        /// position survives encoding.
        /// </summary>
        [ThriftField(18)] public List<TStageDefender> Defenders { get; set; }
    }

    /// <summary>
    /// Each defender names a character by string and carries Evolution, Level and Quality as ints
    /// with no range enforced here.
    /// </summary>
    public class TStageDefender : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public int Evolution { get; set; }
        [ThriftField(3)] public int Level { get; set; }
        [ThriftField(4)] public int Quality { get; set; }
    }
}
