/*
 * Wraps the platform chat service and its message store for game code. Both services are resolved
 * once and held in static fields, so every instance and the static Pusher helpers share them.
 * Incoming messages are stored and then forwarded through ChatMessageReceived. History fetched
 * after subscribing or on reload replaces the stored copy and is forwarded through
 * ChatMessagesRefreshed. Unsubscribing purges the store and raises the same event with an empty
 * array. The coroutine variants of subscribe and unsubscribe wait one frame at a time until the
 * service's success callback clears a flag.
 */
using System;
using Branevia.Pepe.Core.PepePlatform;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Chat;
using Branevia.Pepe.Core.PepePlatform.Services.ChatMessageStorage;


namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class ChatFacade : IDisposable
    {
  

        /// <summary>
        /// One shared zero-length array is sent on every unsubscribe, so no array is allocated each
        /// time.
        /// </summary>
        private static readonly ChatMessage[] _emptyChatMessageArray = new ChatMessage[] {};

        private static IChatService _cachedChatService;
        private static IChatMessageStorageService _cachedChatStorageService;

        public event Action<string, ChatMessage> ChatMessageReceived;
        public event Action<string, ChatMessage[]> ChatMessagesRefreshed;

        /// <summary>
        /// Kept per instance. It stays true until a history fetch succeeds and is set again on
        /// unsubscribe and Dispose. While it is true, a successful subscribe always fetches
        /// history.
        /// </summary>
        private bool _firstTimeRetrieveMessagesAfterSubscribe = true;
        /// <summary>
        /// Each flag is cleared by its matching success callback. There is one flag per instance,
        /// so concurrent coroutine calls on the same instance all end at the first success.
        /// </summary>
        private bool _isRunningUnsubscribeFromChannelCoroutine = false;
        private bool _isRunningSubscribeToChannelCoroutine = false;

 
        /// <summary>
        /// Hooks the shared service's message event; Dispose removes the handler.
        /// </summary>
        public ChatFacade()
        {
            var chatService = GetChatService();
            chatService.ChatMessageReceived += OnChatMessageReceived;
        }

        public string GetChannelName(EChatChannelType channelType, string channelId)
        {
            var chatService = GetChatService();
            return chatService.GetChannelName(channelType, channelId);
        }

        /// <summary>
        /// Without forceServiceCall, it does nothing unless subscribed, and it serves the stored
        /// messages, asking the service only when none are stored. With forceServiceCall, the
        /// subscription check and the store are skipped and the service is always queried. Both
        /// paths end in OnGetMessagesSuccess.
        /// </summary>
        public void ReloadChatList(string channelName, bool forceServiceCall = false)
        {
            var chatService = GetChatService();

            if (!chatService.IsSubscribedToChannel(channelName) && !forceServiceCall)
                return;

            ChatMessage[] messages = null;
            if (!forceServiceCall)
            {
                var chatStorageService = GetChatStorageService();
                messages = chatStorageService.GetMessages(channelName);
            }

            if (messages == null)
                chatService.RetrieveMessages(channelName, OnGetMessagesSuccess);
            else
                OnGetMessagesSuccess(channelName, messages);
        }

        /// <summary>
        /// Dropped silently when not subscribed. The message carries the account owner, the account
        /// name and a server timestamp, and it is sent without a completion callback.
        /// </summary>
        public void SendChatMessage(string channelName, string message)
        {
            var chatService = GetChatService();

            if (!chatService.IsSubscribedToChannel(channelName))
                return;

            string user = AccountSystem.Instance.Owner;
            string userAlias = AccountSystem.Instance.Name;

            var globalTimeFacade = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            var chatMessage = new ChatMessage(user, message, globalTimeFacade.ServerTime(), ChatMessageType.LocalPlayerMessage, userAlias);

            chatService.SendMessage(channelName, chatMessage, null);
        }

        public void SubscribeToChannel(string channelName)
        {
            var chatService = GetChatService();
            chatService.SubscribeToChannel(channelName, OnSubscribeSuccess);
        }

        public IEnumerator SubscribeToChannelCoroutine(string channelName)
        {
            var chatService = GetChatService();
            _isRunningSubscribeToChannelCoroutine = true;
            chatService.SubscribeToChannel(channelName, OnSubscribeSuccessCoroutine);
            while (_isRunningSubscribeToChannelCoroutine)
                yield return null;
        }

        public void UnsubscribeFromChannel(string channelName, bool ignoreChannelNotFound = false)
        {
            var chatService = GetChatService();
            chatService.UnsubscribeFromChannel(channelName, OnUnsubscribeSuccess, ignoreChannelNotFound);
        }

        public IEnumerator UnsubscribeFromChannelCoroutine(string channelName, bool ignoreChannelNotFound = false)
        {
            var chatService = GetChatService();
            _isRunningUnsubscribeFromChannelCoroutine = true;
            chatService.UnsubscribeFromChannel(channelName, OnUnsubscribeSuccessCoroutine, ignoreChannelNotFound);
            while (_isRunningUnsubscribeFromChannelCoroutine)
                yield return null;
        }

        /// <summary>
        /// Resolves the service through ClientServices on the first call and returns the cached
        /// reference afterwards.
        /// </summary>
        private static IChatService GetChatService()
        {
            return _cachedChatService ??
                   (_cachedChatService = Frictionless.ServiceFactory.Instance.Resolve<ClientServices>()
                                                        .Get<BaseChatService>());
        }

        private static IChatMessageStorageService GetChatStorageService()
        {
            return _cachedChatStorageService ??
                   (_cachedChatStorageService = Frictionless.ServiceFactory.Instance.Resolve<ClientServices>()
                                                            .Get<BaseChatMessageStorageService>());
        }

        /// <summary>
        /// Stores the message before notifying listeners.
        /// </summary>
        private void OnChatMessageReceived(string channelName, ChatMessage message)
        {
            var chatStorageService = GetChatStorageService();
            chatStorageService.StoreMessage(channelName, message);
            
            if (ChatMessageReceived != null)
            {
                ChatMessageReceived(channelName, message);
            }
        }

        /// <summary>
        /// Null or empty channel names are ignored. The received messages replace the stored ones
        /// for the channel, and the first-fetch flag is cleared before listeners are notified.
        /// </summary>
        private void OnGetMessagesSuccess(string channelName, ChatMessage[] messages)
        {
            if (String.IsNullOrEmpty(channelName))
                return;

            var chatStorageService = GetChatStorageService();
            chatStorageService.RefreshMessages(channelName, messages);

            _firstTimeRetrieveMessagesAfterSubscribe = false;

            if (ChatMessagesRefreshed != null)
            {
                ChatMessagesRefreshed(channelName, messages);
            }
        }

        /// <summary>
        /// Clears the wait flag, then runs the normal success handling.
        /// </summary>
        private void OnSubscribeSuccessCoroutine(string channelName)
        {
            _isRunningSubscribeToChannelCoroutine = false;
            OnSubscribeSuccess(channelName);
        }

        private void OnSubscribeSuccess(string channelName)
        {
            if (String.IsNullOrEmpty(channelName))
                return;

            // History is fetched on the first subscribe since the last unsubscribe or
            // Dispose, or when none is stored yet for this channel.
            if (_firstTimeRetrieveMessagesAfterSubscribe || GetChatStorageService().GetMessages(channelName) == null)
            {
                var chatService = GetChatService();
                chatService.RetrieveMessages(channelName, OnGetMessagesSuccess);
            }
        }

        private void OnUnsubscribeSuccessCoroutine(string channelName)
        {
            _isRunningUnsubscribeFromChannelCoroutine = false;
            OnUnsubscribeSuccess(channelName);
        }

        /// <summary>
        /// Clears the stored messages and re-arms the first-fetch flag for the next subscribe. It
        /// then tells listeners that the channel is now empty.
        /// </summary>
        private void OnUnsubscribeSuccess(string channelName)
        {
            if (String.IsNullOrEmpty(channelName))
                return;

            var chatStorageService = GetChatStorageService();
            chatStorageService.PurgeMessages(channelName);

            _firstTimeRetrieveMessagesAfterSubscribe = true;

            if (ChatMessagesRefreshed != null)
            {
                ChatMessagesRefreshed(channelName, _emptyChatMessageArray);
            }
        }

        public bool IsSubscribedToChannel(string channelName)
        {
            var chatService = GetChatService();
            return chatService.IsSubscribedToChannel(channelName);
        }

        #region IDispose

        /// <summary>
        /// Only detaches the event handler and resets the flag; the statically cached services stay
        /// in place for other instances.
        /// </summary>
        public void Dispose()
        {
            _firstTimeRetrieveMessagesAfterSubscribe = true;
            
            if( _cachedChatService != null )
                _cachedChatService.ChatMessageReceived -= OnChatMessageReceived;
        }

        #endregion

        /// <summary>
        /// The Pusher helpers are static pass-throughs to the shared chat service.
        /// </summary>
        public static void DisconnectPusherClient()
        {
            var chatService = GetChatService();
            chatService.DisconnectPusherClient();
        }

        public static bool IsPusherStarted()
        {
            var chatService = GetChatService();
            return chatService.IsPusherStarted;
        }

        public static void StartPusher()
        {
            var chatService = GetChatService();
            chatService.StartPusher();
        }
    }
}
