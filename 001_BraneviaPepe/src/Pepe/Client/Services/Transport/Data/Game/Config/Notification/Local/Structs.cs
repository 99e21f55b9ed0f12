// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Notification.Local
{
    /// <summary>
    /// Categories are numbered 1 to 10 in alphabetical order; 0 is no member, so an unassigned
    /// Category reads as an undefined value.
    /// </summary>
    public enum TELocalNotificationCategory
    {
        CAMPAIGN_ENERGY = 1,
        CHARACTER_TASK_COMPLETE = 2,
        CHARACTER_TASK_IDLE = 3,
        CRATE_DELIVERY = 4,
        CRATE_OPEN = 5,
        DAILY_MISSIONS = 6,
        ENERGY = 7,
        LAPSED = 8,
        LEADERBOARD_PAYOUT = 9,
        PVP = 10,
    }

    /// <summary>
    /// Category is sent as a Thrift enum at id 1, so only the integer travels and a renamed member
    /// still matches its old data.
    /// </summary>
    public class TLocalNotification : ThriftStruct
    {
        [ThriftField(1)] public TELocalNotificationCategory Category { get; set; }
        [ThriftField(2)] public string DeepLink { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        /// <summary>
        /// NotificationConfigList is an ordered list of strings; empty and null are different
        /// states.
        /// </summary>
        [ThriftField(5)] public List<string> NotificationConfigList { get; set; }
        [ThriftField(6)] public int Priority { get; set; }
    }
}
