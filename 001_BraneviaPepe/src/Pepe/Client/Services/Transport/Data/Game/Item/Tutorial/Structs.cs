// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Tutorial
{
    /// <summary>
    /// Defenders, DefendersLevel and DefendersQuality are three separate lists of string, i32 and
    /// i32; nothing in this struct ties their lengths together.
    /// </summary>
    public class TBattleTutorialStep : ThriftStruct
    {
        [ThriftField(1)] public string BankId { get; set; }
        [ThriftField(2)] public string CrateId { get; set; }
        [ThriftField(3)] public List<string> Defenders { get; set; }
        [ThriftField(4)] public List<int> DefendersLevel { get; set; }
        [ThriftField(5)] public List<int> DefendersQuality { get; set; }
        [ThriftField(6)] public List<string> Dependencies { get; set; }
        [ThriftField(7)] public string Description { get; set; }
        [ThriftField(8)] public string Id { get; set; }
        /// <summary>
        /// Key is an i32 at id 9, separate from the string Id at id 8.
        /// </summary>
        [ThriftField(9)] public int Key { get; set; }
        [ThriftField(10)] public string Label { get; set; }
        [ThriftField(11)] public string Metadata { get; set; }
        [ThriftField(12)] public string Name { get; set; }
        [ThriftField(13)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(14)] public string RewardReference { get; set; }
    }

    /// <summary>
    /// Values 1 to 17 follow name order, so BASICS is 1 and INTRO is 17; the wire carries the
    /// number, so renaming a member is harmless but renumbering is not.
    /// </summary>
    public enum TETutorialStepType
    {
        BASICS = 1,
        CONTEXTUAL = 2,
        CONTEXTUAL_ALLIANCE = 3,
        CONTEXTUAL_BASE = 4,
        CONTEXTUAL_CAMPAIGN = 5,
        CONTEXTUAL_COMBAT = 6,
        CONTEXTUAL_CRATES = 7,
        CONTEXTUAL_CRATES_UNLOCKED = 8,
        CONTEXTUAL_EPIC_TOON = 9,
        CONTEXTUAL_MIDDLE_GAME = 10,
        CONTEXTUAL_POWER_COMBAT = 11,
        CONTEXTUAL_POWER_START = 12,
        CONTEXTUAL_SQUAD = 13,
        CONTEXTUAL_TAZOWARDS = 14,
        CONTEXTUAL_TOONS = 15,
        CONTEXTUAL_TRADE = 16,
        INTRO = 17,
    }

    /// <summary>
    /// Unlike TBattleTutorialStep, this has a Type, a ClientPriority and required items, but no
    /// defender lists.
    /// </summary>
    public class TTutorialStep : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// ClientPriority is an i32; how it orders steps is not fixed by this struct.
        /// </summary>
        [ThriftField(2)] public int ClientPriority { get; set; }
        [ThriftField(3)] public List<string> Dependencies { get; set; }
        [ThriftField(4)] public string Description { get; set; }
        [ThriftField(5)] public string Id { get; set; }
        [ThriftField(6)] public int Key { get; set; }
        [ThriftField(7)] public string Label { get; set; }
        [ThriftField(8)] public string Name { get; set; }
        [ThriftField(9)] public short RequiredPlayerLevel { get; set; }
        /// <summary>
        /// A Type left at its C# default is 0, which TETutorialStepType does not name.
        /// </summary>
        [ThriftField(10)] public TETutorialStepType Type { get; set; }
        /// <summary>
        /// RequiredItemsMap is a list of TQuantifiedGameItemReference, not a dictionary.
        /// </summary>
        [ThriftField(11)] public List<TQuantifiedGameItemReference> RequiredItemsMap { get; set; }
        [ThriftField(12)] public string RewardReference { get; set; }
    }
}
