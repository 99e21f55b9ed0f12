/*
 * Message store keyed by channel name: read a channel's messages, store one, refresh a channel
 * with an array, or purge the channel.
 */
using Branevia.Pepe.Core.PepePlatform.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.ChatMessageStorage
{
    public interface IChatMessageStorageService
    {
        ChatMessage[] GetMessages(string channelName);
        void PurgeMessages(string channelName);
        void RefreshMessages(string channelName, ChatMessage[] messages);
        void StoreMessage(string channelName, ChatMessage message);
    }
}
