// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.quests;

namespace Pepe.Client.Services.Transport.Quests
{
    public class TClaimDailyQuestRequest : ThriftStruct
    {
        [ThriftField(1)] public string DailyQuestId { get; set; }
    }

    public class TGetDailyQuestsRequest : ThriftStruct
    {
        [ThriftField(1)] public long Timestamp { get; set; }
    }

    public class TGetDailyQuestsResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TQuestInfo> DailyQuests { get; set; }
        [ThriftField(2)] public long NextResetTime { get; set; }
        [ThriftField(3)] public long Timestamp { get; set; }
        [ThriftField(4)] public TQuestInfo DailyQuestHeader { get; set; }
    }
}

namespace Pepe.Client.Services.Transport.quests
{
    public class TClaimQuestRequest : ThriftStruct
    {
        [ThriftField(1)] public string QuestId { get; set; }
    }

    public class TClaimQuestResponse : ThriftStruct
    {
        [ThriftField(1)] public TQuestInfo NextQuest { get; set; }
    }

    public enum TEQuestState
    {
        AVAILABLE = 1,
        CLAIMABLE = 2,
        CLAIMED = 3,
    }

    public class TGetEventQuestsResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TQuestInfo> EventQuestInfos { get; set; }
        [ThriftField(2)] public List<TQuestLiveOpsEvent> EventQuests { get; set; }
        [ThriftField(3)] public List<TQuestInfo> HeaderEventQuestInfos { get; set; }
        [ThriftField(4)] public long Timestamp { get; set; }
    }

    public class TGetQuestsRequest : ThriftStruct
    {
        [ThriftField(1)] public long Timestamp { get; set; }
    }

    public class TGetQuestsResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TQuestInfo> SideQuests { get; set; }
        [ThriftField(2)] public long Timestamp { get; set; }
    }

    public class TQuestInfo : ThriftStruct
    {
        [ThriftField(1)] public string AndroidAchievement { get; set; }
        [ThriftField(2)] public long CurrentProgress { get; set; }
        [ThriftField(3)] public string Description { get; set; }
        [ThriftField(4)] public bool IsMainHudEnabled { get; set; }
        [ThriftField(5)] public int MainHudPriority { get; set; }
        [ThriftField(6)] public int Priority { get; set; }
        [ThriftField(7)] public string QuestIdentifer { get; set; }
        [ThriftField(8)] public TEQuestState QuestState { get; set; }
        [ThriftField(9)] public long RequiredProgress { get; set; }
        [ThriftField(10)] public string RewardReference { get; set; }
        [ThriftField(11)] public List<TItemDrop> Rewards { get; set; }
        [ThriftField(12)] public string Title { get; set; }
        [ThriftField(13)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
    }
}
