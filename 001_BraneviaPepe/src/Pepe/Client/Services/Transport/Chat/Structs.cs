// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Chat
{
    /// <summary>
    /// Chat structs and channel naming. Each TEChannelType maps to a name prefix, and the save and
    /// retrieve requests address a channel by its full name string. A retrieve reply returns player
    /// messages and system messages in separate lists. System messages carry a localization key
    /// with parameters instead of message text.
    /// </summary>
    public static class ChannelTypeConstants
    {
        /// <summary>The prefix of the Pusher channel name of each chat channel type; the id follows it.</summary>
        public static readonly Dictionary<TEChannelType, string> channelTypePrefixes = new Dictionary<TEChannelType, string>
        {
            { TEChannelType.GLOBAL, "private-global-" },
            { TEChannelType.PERSONAL, "private-personal-" },
            { TEChannelType.ALLIANCE, "private-alliance-" }
        };
    }

    public class TChannelMessage : ThriftStruct
    {
        [ThriftField(1)] public string Message { get; set; }
        [ThriftField(2)] public string PlayerIdentifier { get; set; }
        [ThriftField(3)] public string PlayerName { get; set; }
        [ThriftField(4)] public long Timestamp { get; set; }
    }

    /// <summary>
    /// Every value has an entry in ChannelTypeConstants.channelTypePrefixes; a new value needs one
    /// too, or looking it up with the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public enum TEChannelType
    {
        ALLIANCE = 1,
        GLOBAL = 2,
        PERSONAL = 3,
    }

    public class TRetrieveMessagesRequest : ThriftStruct
    {
        [ThriftField(1)] public string ChannelName { get; set; }
    }

    public class TRetrieveMessagesResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TChannelMessage> ChannelMessages { get; set; }
        [ThriftField(2)] public List<TSystemMessage> SystemMessages { get; set; }
    }

    public class TSaveMessageRequest : ThriftStruct
    {
        [ThriftField(1)] public string ChannelName { get; set; }
        [ThriftField(2)] public string Message { get; set; }
    }

    /// <summary>
    /// Unlike TChannelMessage it has no player name or text, only a localization key, its
    /// Parameters list, a colour string, a deeplink string and the player identifier.
    /// </summary>
    public class TSystemMessage : ThriftStruct
    {
        [ThriftField(1)] public string BackgroundColor { get; set; }
        [ThriftField(2)] public string Deeplink { get; set; }
        [ThriftField(3)] public string LocalizationKey { get; set; }
        [ThriftField(4)] public List<string> Parameters { get; set; }
        [ThriftField(5)] public string PlayerIdentifier { get; set; }
        [ThriftField(6)] public long Timestamp { get; set; }
    }
}
