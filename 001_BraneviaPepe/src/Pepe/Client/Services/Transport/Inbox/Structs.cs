// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Inbox
{
    /// <summary>
    /// Models the player inbox. A response holds messages with localization keys, claimable
    /// TItemDrop prizes, receive and expiry dates, a status and optional custom data, and a read
    /// request names one message by ID. TCustomData wraps leaderboard data, the only custom payload
    /// these structs define.
    /// </summary>
    public class TCustomData : ThriftStruct
    {
        [ThriftField(1)] public TInboxMessageLeaderboardsData LeaderboardsData { get; set; }
    }

    /// <summary>
    /// Status values begin at 1, so a locally constructed message holds 0, which names no member.
    /// </summary>
    public enum TEInboxMessageStatus
    {
        CLAIMED = 1,
        EXPIRED = 2,
        READ = 3,
        UNREAD = 4,
    }

    public class TGetPlayerInboxResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TInboxMessage> InboxMessages { get; set; }
    }

    public class TInboxMessage : ThriftStruct
    {
        /// <summary>
        /// Only one asset string per TEAssetType can be held.
        /// </summary>
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string BodyLocKey { get; set; }
        [ThriftField(3)] public List<TItemDrop> ClaimablePrizes { get; set; }
        [ThriftField(4)] public TCustomData CustomData { get; set; }
        [ThriftField(5)] public string DeepLink { get; set; }
        /// <summary>
        /// ExpireDate (6) and ReceiveDate (9) are i64 fields. Status is not derived from them, so
        /// an expiry date and the EXPIRED status travel separately.
        /// </summary>
        [ThriftField(6)] public long ExpireDate { get; set; }
        [ThriftField(7)] public string Id { get; set; }
        [ThriftField(8)] public int Priority { get; set; }
        [ThriftField(9)] public long ReceiveDate { get; set; }
        [ThriftField(10)] public TEInboxMessageStatus Status { get; set; }
        [ThriftField(11)] public string TitleLocKey { get; set; }
    }

    public class TInboxMessageLeaderboardsData : ThriftStruct
    {
        [ThriftField(1)] public string LeagueLocKey { get; set; }
        /// <summary>
        /// PlayerPosition is a plain int sent as given, and this struct does not bound it.
        /// </summary>
        [ThriftField(2)] public int PlayerPosition { get; set; }
    }

    public class TReadPlayerInboxMessageRequest : ThriftStruct
    {
        [ThriftField(1)] public string MessageId { get; set; }
    }
}
