/*
 * Abstract base for chat services. It declares channel naming, subscription, sending and
 * retrieval, together with Pusher start and disconnect, all for subclasses to implement. It also
 * owns the ChatMessageReceived event, which subclasses raise through FireChatMessageReceivedEvent.
 */
using System;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Model;
using Pepe.Client.Integration.Proxy;
using Pepe.Client.Integration.Service.Chat;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Chat;

namespace Branevia.Pepe.Core.PepePlatform.Services.Chat
{
    public abstract class BaseChatService : IClientSubService, IChatService
    {
        /// <summary>
        /// Arguments are the channel name and the received message; only this class can raise the
        /// event, so subclasses go through FireChatMessageReceivedEvent.
        /// </summary>
        public event Action<string, ChatMessage> ChatMessageReceived;
        public abstract bool IsPusherStarted { get; }

        protected void FireChatMessageReceivedEvent(string channelName, ChatMessage message)
        {
            // With no subscribers, the null-conditional call makes this a no-op.
            ChatMessageReceived?.Invoke(channelName, message);
        }

        protected BaseChatService(ClientServices pParent) : base(pParent)
        {
        }

        public abstract string GetChannelName(EChatChannelType channelType, string channelId);
        public abstract bool IsSubscribedToChannel(string channelName);
        public abstract void SubscribeToChannel(string channelName, Action<string> callback);
        public abstract void UnsubscribeFromChannel(string channelName, Action<string> callback, bool ignoreChannelNotFound = false);
        public abstract void SendMessage(string channelName, ChatMessage message, Action<bool> callback);
        /// <summary>
        /// The callback receives a channel name together with an array of messages.
        /// </summary>
        public abstract void RetrieveMessages(string channelName, Action<string, ChatMessage[]> callback);
        public abstract void DisconnectPusherClient();
        public abstract void StartPusher();
    }
}
