// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2
{
    /// <summary>
    /// TCampaignV2 lists Chapters, TChapter lists Acts and TAct lists Stages, each as
    /// TSinglePrioritizedModelReference entries, so the hierarchy is held by references rather than
    /// by nested structs.
    /// </summary>
    public class TAct : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        /// <summary>
        /// LevelRequirement is a TLevelRange of two ints, kept apart from the short
        /// RequiredPlayerLevel at id 8.
        /// </summary>
        [ThriftField(3)] public TLevelRange LevelRequirement { get; set; }
        [ThriftField(4)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        /// <summary>
        /// MaximumInstances is a short here but an int on TCampaignV2 and TChapter; a value such as
        /// 40000 fits those fields but not this one.
        /// </summary>
        [ThriftField(5)] public short MaximumInstances { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        [ThriftField(7)] public string RefreshCostItemId { get; set; }
        [ThriftField(8)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(9)] public bool RequiresPreviousCompletion { get; set; }
        [ThriftField(10)] public string StageBattleCostItemId { get; set; }
        [ThriftField(11)] public List<TSinglePrioritizedModelReference> Stages { get; set; }
    }

    /// <summary>
    /// Campaign root: its CampaignType, CharacterRequirement and LevelRequirement are nested
    /// structs or enums, while its children are referenced through Chapters.
    /// </summary>
    public class TCampaignV2 : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// TECampaignType has only Event = 1, so the default 0 of an unassigned property names no
        /// member.
        /// </summary>
        [ThriftField(2)] public TECampaignType CampaignType { get; set; }
        [ThriftField(3)] public List<TSinglePrioritizedModelReference> Chapters { get; set; }
        [ThriftField(4)] public TCharacterRequirement CharacterRequirement { get; set; }
        [ThriftField(5)] public string Id { get; set; }
        [ThriftField(6)] public bool IsAvailable { get; set; }
        [ThriftField(7)] public TLevelRange LevelRequirement { get; set; }
        [ThriftField(8)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(9)] public int MaximumInstances { get; set; }
        [ThriftField(10)] public string Name { get; set; }
        /// <summary>
        /// RefreshWindowInMillis is a long, so it holds values beyond int range.
        /// </summary>
        [ThriftField(11)] public long RefreshWindowInMillis { get; set; }
        [ThriftField(12)] public short RequiredPlayerLevel { get; set; }
    }

    /// <summary>
    /// Acts takes id 1 here because ids follow alphabetical property order.
    /// </summary>
    public class TChapter : ThriftStruct
    {
        [ThriftField(1)] public List<TSinglePrioritizedModelReference> Acts { get; set; }
        [ThriftField(2)] public int AllowedCompletionsInPeriod { get; set; }
        [ThriftField(3)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(4)] public TCharacterRequirement CharacterRequirement { get; set; }
        /// <summary>
        /// DaysAvailable is a list of TEWeekDays; it may repeat a day or list days in any order,
        /// and an empty list is distinct from null.
        /// </summary>
        [ThriftField(5)] public List<TEWeekDays> DaysAvailable { get; set; }
        [ThriftField(6)] public string Id { get; set; }
        [ThriftField(7)] public TLevelRange LevelRequirement { get; set; }
        [ThriftField(8)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(9)] public int MaximumInstances { get; set; }
        [ThriftField(10)] public string Name { get; set; }
        /// <summary>
        /// RequiredLeague is a free string checked against nothing here.
        /// </summary>
        [ThriftField(11)] public string RequiredLeague { get; set; }
        [ThriftField(12)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(13)] public bool RequiresPreviousCompletion { get; set; }
    }

    /// <summary>
    /// The struct ties AmountRequired to no bound, so it may exceed the number of entries in
    /// RequiredCharacters.
    /// </summary>
    public class TCharacterRequirement : ThriftStruct
    {
        [ThriftField(1)] public int AmountRequired { get; set; }
        [ThriftField(2)] public List<string> RequiredCharacters { get; set; }
    }

    public enum TECampaignType
    {
        Event = 1,
    }

    /// <summary>
    /// Values follow alphabetical name order, not week order: FRIDAY is 1, MONDAY 2, SUNDAY 4,
    /// WEDNESDAY 7. Converting by number to System.DayOfWeek does not match, for example
    /// (DayOfWeek)EE_WEEK_DAYS_MONDAY is Tuesday (2).
    /// </summary>
    public enum TEWeekDays
    {
        EE_WEEK_DAYS_FRIDAY = 1,
        EE_WEEK_DAYS_MONDAY = 2,
        EE_WEEK_DAYS_SATURDAY = 3,
        EE_WEEK_DAYS_SUNDAY = 4,
        EE_WEEK_DAYS_THURSDAY = 5,
        EE_WEEK_DAYS_TUESDAY = 6,
        EE_WEEK_DAYS_WEDNESDAY = 7,
    }

    /// <summary>
    /// MaxLevel is id 1 and MinLevel id 2 by alphabetical order; both are ints and the struct does
    /// not enforce MinLevel &lt;= MaxLevel.
    /// </summary>
    public class TLevelRange : ThriftStruct
    {
        [ThriftField(1)] public int MaxLevel { get; set; }
        [ThriftField(2)] public int MinLevel { get; set; }
    }
}
