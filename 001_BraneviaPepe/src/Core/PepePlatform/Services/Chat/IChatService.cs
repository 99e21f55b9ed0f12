/*
 * Channel-based chat contract. Channel names are built from a channel type and an id, and channels
 * are subscribed to, left, sent to and read with callbacks. Incoming messages arrive through
 * ChatMessageReceived, and the Pusher client is started and disconnected explicitly.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.Chat
{
    public interface IChatService
    {
        bool IsPusherStarted { get; }
        event Action<string, ChatMessage> ChatMessageReceived;

        string GetChannelName(Business.Gameplay.IntegrationFacade.EChatChannelType channelType, string channelId);
        bool IsSubscribedToChannel(string channelName);
        void SubscribeToChannel(string channelName, Action<string> callback);
        /// <summary>
        /// ignoreChannelNotFound defaults to false, so a caller must pass true for a missing
        /// channel to be tolerated.
        /// </summary>
        void UnsubscribeFromChannel(string channelName, Action<string> callback, bool ignoreChannelNotFound = false);
        void SendMessage(string channelName, ChatMessage message, Action<bool> callback);
        void RetrieveMessages(string channelName, Action<string, ChatMessage[]> callback);
        void DisconnectPusherClient();
        void StartPusher();
    }
}
