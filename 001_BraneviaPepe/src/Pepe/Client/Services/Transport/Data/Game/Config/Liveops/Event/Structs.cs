// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Liveops.Event.Merchandising;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event
{
    /// <summary>
    /// Like every event struct in this namespace it carries Id, Name, Priority and a string-keyed
    /// map of TMerchandisingElement, but the field ids of these shared properties differ from
    /// struct to struct, so ids cannot be copied from one event type to another.
    /// </summary>
    public class TAllianceCrateLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public string Description { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        /// <summary>
        /// Merchandising elements are keyed by string; a Dictionary keeps at most one element per
        /// key, so a second element under the same key replaces or rejects the first depending on
        /// whether the indexer or Add is used.
        /// </summary>
        [ThriftField(3)] public Dictionary<string, TMerchandisingElement> Merchandising { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public int Priority { get; set; }
        /// <summary>
        /// Int keys map to single strings, so each int appears at most once in an instance.
        /// </summary>
        [ThriftField(6)] public Dictionary<int, string> RewardCrateReferences { get; set; }
    }

    /// <summary>
    /// Campaign events carry a single long Duration rather than the StartDate and EndDate pair used
    /// by TCrateInjectionLiveOpsEvent and TQuestLiveOpsEvent.
    /// </summary>
    public class TCampaignLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public string BannerBackground { get; set; }
        [ThriftField(2)] public string CampaignId { get; set; }
        [ThriftField(3)] public long Duration { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public Dictionary<string, TMerchandisingElement> Merchandising { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        [ThriftField(7)] public int Priority { get; set; }
    }

    public class TCarouselBannerLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public string Background { get; set; }
        [ThriftField(2)] public string DeepLink { get; set; }
        [ThriftField(3)] public string DescriptionLocKey { get; set; }
        [ThriftField(4)] public long Duration { get; set; }
        [ThriftField(5)] public string Id { get; set; }
        [ThriftField(6)] public Dictionary<string, TMerchandisingElement> Merchandising { get; set; }
        [ThriftField(7)] public string Name { get; set; }
        [ThriftField(8)] public int Priority { get; set; }
        [ThriftField(9)] public string TitleLocKey { get; set; }
    }

    public class TCrateInjectionLiveOpsEvent : ThriftStruct
    {
        /// <summary>
        /// EndDate takes id 1 and StartDate id 6 because ids follow alphabetical property order, so
        /// the two dates are not adjacent in the numbering.
        /// </summary>
        [ThriftField(1)] public long EndDate { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public Dictionary<string, TMerchandisingElement> Merchandising { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public int Priority { get; set; }
        [ThriftField(6)] public long StartDate { get; set; }
    }

    /// <summary>
    /// States are numbered alphabetically from 1 and UNKNOWN is 5, not 0; a property of this type
    /// that is never assigned holds 0, which matches none of these members.
    /// </summary>
    public enum TELiveOpsEventState
    {
        CLAIM = 1,
        END = 2,
        PREVIEW = 3,
        STARTED = 4,
        UNKNOWN = 5,
    }

    /// <summary>
    /// Same id layout as TStoreOffersLiveOpsEvent for Duration, Id, Merchandising and Name, but
    /// Priority moves to id 6 because NewWheelsTags sorts before it.
    /// </summary>
    public class TNewWheelsLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public long Duration { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public Dictionary<string, TMerchandisingElement> Merchandising { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        /// <summary>
        /// An ordered list of tag strings; a List keeps duplicates and order as given.
        /// </summary>
        [ThriftField(5)] public List<string> NewWheelsTags { get; set; }
        [ThriftField(6)] public int Priority { get; set; }
    }

    /// <summary>
    /// Carries StartDate, EndDate, ClaimDate and Duration together, all as long; nothing in this
    /// struct ties them, so Duration is not guaranteed to equal EndDate minus StartDate.
    /// </summary>
    public class TQuestLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public string BackgroundColor { get; set; }
        [ThriftField(2)] public long ClaimDate { get; set; }
        [ThriftField(3)] public long Duration { get; set; }
        [ThriftField(4)] public long EndDate { get; set; }
        [ThriftField(5)] public string EventGroupHeaderLocKey { get; set; }
        [ThriftField(6)] public string HeaderQuestEventLocKey { get; set; }
        [ThriftField(7)] public string IconUrl { get; set; }
        [ThriftField(8)] public string Id { get; set; }
        [ThriftField(9)] public string Name { get; set; }
        [ThriftField(10)] public int Priority { get; set; }
        /// <summary>
        /// RelatedQuests is a plain list of strings with no check against any other struct.
        /// </summary>
        [ThriftField(11)] public List<string> RelatedQuests { get; set; }
        [ThriftField(12)] public long StartDate { get; set; }
    }

    /// <summary>
    /// Value type of TStoreOffersLiveOpsEvent.TagStoreOfferPropertiesMap, one instance per tag.
    /// </summary>
    public class TStoreOfferProperties : ThriftStruct
    {
        /// <summary>
        /// MaxPurchases is an int, so an instance whose property is never assigned reads 0.
        /// </summary>
        [ThriftField(1)] public int MaxPurchases { get; set; }
        [ThriftField(2)] public string ReplacedElementTag { get; set; }
    }

    public class TStoreOffersLiveOpsEvent : ThriftStruct
    {
        [ThriftField(1)] public long Duration { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public Dictionary<string, TMerchandisingElement> Merchandising { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public int Priority { get; set; }
        /// <summary>
        /// Keyed by tag string, so each tag maps to exactly one TStoreOfferProperties.
        /// </summary>
        [ThriftField(6)] public Dictionary<string, TStoreOfferProperties> TagStoreOfferPropertiesMap { get; set; }
    }
}
