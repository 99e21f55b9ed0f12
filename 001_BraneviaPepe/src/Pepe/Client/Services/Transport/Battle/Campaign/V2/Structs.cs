// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.Matchmaking.V1;

namespace Pepe.Client.Services.Transport.Battle.Campaign.V2
{
    /// <summary>
    /// Campaign structs form a progress tree: TCampaignInfo holds chapters, each chapter holds acts
    /// and each act holds stage infos, with a TUnlockStatus at every level. The start, finish and
    /// auto-win requests address a stage by campaign, chapter, act and stage ids. Finish and
    /// auto-win replies carry item drops. Lock reasons form a list, so one node can be locked for
    /// several reasons at once.
    /// </summary>
    public class TActInfo : ThriftStruct
    {
        [ThriftField(1)] public string ActId { get; set; }
        [ThriftField(2)] public TUnlockStatus Enabled { get; set; }
        [ThriftField(3)] public List<TStageInfo> StageStatus { get; set; }
    }

    public class TAutoWinRequest : ThriftStruct
    {
        [ThriftField(1)] public string ActId { get; set; }
        [ThriftField(2)] public string CampaignId { get; set; }
        [ThriftField(3)] public string ChapterId { get; set; }
        [ThriftField(4)] public string StageId { get; set; }
    }

    public class TAutoWinResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> ItemDrops { get; set; }
    }

    /// <summary>
    /// Earned and total stars are kept at campaign and chapter level, while a stage has only
    /// MaximumStarCount and no earned-star field.
    /// </summary>
    public class TCampaignInfo : ThriftStruct
    {
        [ThriftField(1)] public string CampaignId { get; set; }
        [ThriftField(2)] public List<TChapterInfo> ChaptersInfo { get; set; }
        [ThriftField(3)] public int EarnedStars { get; set; }
        [ThriftField(4)] public TUnlockStatus Enabled { get; set; }
        [ThriftField(5)] public int TotalStars { get; set; }
    }

    public class TChapterInfo : ThriftStruct
    {
        [ThriftField(1)] public List<TActInfo> ActStatus { get; set; }
        [ThriftField(2)] public string ChapterId { get; set; }
        [ThriftField(3)] public int EarnedStars { get; set; }
        [ThriftField(4)] public TUnlockStatus Enabled { get; set; }
        /// <summary>
        /// RemainingCompletionsInPeriod is held on both chapters and stages as separate counts.
        /// </summary>
        [ThriftField(5)] public int RemainingCompletionsInPeriod { get; set; }
        [ThriftField(6)] public int TotalStars { get; set; }
    }

    /// <summary>
    /// Values go out by number, so a new reason needs a new number after 7 rather than reusing 1 to
    /// 7.
    /// </summary>
    public enum TELockReason
    {
        AboveLevel = 1,
        BelowLeague = 2,
        BelowLevel = 3,
        CampaignDisabled = 4,
        LockedByDay = 5,
        MissingCharacter = 6,
        MissingPrevious = 7,
    }

    /// <summary>
    /// Ids 1 to 9 follow the alphabetical order of the names and Defenders was placed at 10 out of
    /// that order; a new field should take 11 rather than be slotted in alphabetically, which would
    /// renumber existing fields.
    /// </summary>
    public class TFinishStageRequest : ThriftStruct
    {
        [ThriftField(1)] public string ActId { get; set; }
        [ThriftField(2)] public Dictionary<string, int> AttackerCharactersPower { get; set; }
        [ThriftField(3)] public List<string> Attackers { get; set; }
        [ThriftField(4)] public string CampaignId { get; set; }
        [ThriftField(5)] public string ChapterId { get; set; }
        [ThriftField(6)] public Dictionary<string, int> DefenderCharactersPower { get; set; }
        [ThriftField(7)] public string StageId { get; set; }
        [ThriftField(8)] public int StarCount { get; set; }
        [ThriftField(9)] public bool Won { get; set; }
        [ThriftField(10)] public List<TMatchmakingDefender> Defenders { get; set; }
    }

    public class TFinishStageResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> ItemDrops { get; set; }
    }

    public class TGetCampaignInfoRequest : ThriftStruct
    {
        [ThriftField(1)] public string CampaignId { get; set; }
    }

    public class TGetCampaignInfoResponse : ThriftStruct
    {
        [ThriftField(1)] public TCampaignInfo CampaignInfo { get; set; }
    }

    public class TGetPlayerCampaignStatusRequest : ThriftStruct
    {
        [ThriftField(1)] public string CampaignId { get; set; }
    }

    /// <summary>
    /// It names a stage by campaign, act and stage id with no chapter id, unlike the start, finish
    /// and auto-win requests.
    /// </summary>
    public class TGetStageInfoRequest : ThriftStruct
    {
        [ThriftField(1)] public string ActId { get; set; }
        [ThriftField(2)] public string CampaignId { get; set; }
        [ThriftField(3)] public string StageId { get; set; }
    }

    public class TGetStageInfoResponse : ThriftStruct
    {
        [ThriftField(1)] public TStageInfo CampaignStageInfo { get; set; }
    }

    public class TListCampaignInfoResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TCampaignInfo> CampaignInfo { get; set; }
    }

    public class TPlayerCampaignStatus : ThriftStruct
    {
        [ThriftField(1)] public string CampaignId { get; set; }
        [ThriftField(2)] public long NextResetTime { get; set; }
    }

    /// <summary>
    /// It addresses a stage the same way as TGetStageInfoRequest, without a chapter id.
    /// </summary>
    public class TRefreshStageRequest : ThriftStruct
    {
        [ThriftField(1)] public string ActId { get; set; }
        [ThriftField(2)] public string CampaignId { get; set; }
        [ThriftField(3)] public string StageId { get; set; }
    }

    /// <summary>
    /// The stage names itself through StageId because TActInfo.StageStatus is a list, not a map
    /// keyed by id.
    /// </summary>
    public class TStageInfo : ThriftStruct
    {
        [ThriftField(1)] public TUnlockStatus Enabled { get; set; }
        [ThriftField(2)] public int MaximumStarCount { get; set; }
        [ThriftField(3)] public int RemainingCompletionsInPeriod { get; set; }
        [ThriftField(4)] public string StageId { get; set; }
    }

    public class TStartStageRequest : ThriftStruct
    {
        [ThriftField(1)] public string ActId { get; set; }
        [ThriftField(2)] public string CampaignId { get; set; }
        [ThriftField(3)] public string ChapterId { get; set; }
        [ThriftField(4)] public string StageId { get; set; }
    }

    /// <summary>
    /// The struct is also held in fields named Enabled, so a node's flag reads as Enabled.Enabled;
    /// LockReasonList holds TELockReason values.
    /// </summary>
    public class TUnlockStatus : ThriftStruct
    {
        [ThriftField(1)] public bool Enabled { get; set; }
        [ThriftField(2)] public List<TELockReason> LockReasonList { get; set; }
    }
}
