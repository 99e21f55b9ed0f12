/*
 * Declares the per-channel chat message store as a client sub-service, whose implementations
 * return, replace, append to and delete the messages kept under each channel name.
 */
using Branevia.Pepe.Core.PepePlatform.Model;
using Pepe.Client.Services;

namespace Branevia.Pepe.Core.PepePlatform.Services.ChatMessageStorage {
    public abstract class BaseChatMessageStorageService : IClientSubService, IChatMessageStorageService  {
        protected BaseChatMessageStorageService(ClientServices pParent) : base(pParent) { }

        public abstract ChatMessage[] GetMessages(string channelName);

        public abstract void PurgeMessages(string channelName);

        public abstract void RefreshMessages(string channelName, ChatMessage[] messages);

        public abstract void StoreMessage(string channelName, ChatMessage message);
    }
}
