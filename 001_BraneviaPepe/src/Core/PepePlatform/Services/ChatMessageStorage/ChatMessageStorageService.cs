/*
 * Keeps chat messages in memory, one list per channel name. RefreshMessages replaces a channel's
 * list, and StoreMessage appends a message unless its ClientGuid is already present. GetMessages
 * hands out a copy, and PurgeMessages drops the channel.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Pepe.Client.Services;

namespace Branevia.Pepe.Core.PepePlatform.Services.ChatMessageStorage {
    public class ChatMessageStorageService : BaseChatMessageStorageService {
        private readonly Dictionary<string, List<ChatMessage>> _messageMap;
        private TimeSpan _initializeTime;

        public ChatMessageStorageService(ClientServices pParent) : base(pParent) {
            _messageMap = new Dictionary<string, List<ChatMessage>>();
        }

        /// <summary>
        /// The measured duration covers only setting Status, so it is near zero; AfterInitialize
        /// reports it.
        /// </summary>
        public override void Initialize() {
            var start = DateTime.Now;
            Status = EStatus.Ready;
            _initializeTime = DateTime.Now - start;
        }

        public override void AfterInitialize() {
            AnalyticsInitComplete = true;
            AnalyticsInitSuccess = true;
            AnalyticsManager.Instance.AddChatMessageStorageServiceInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }

        public override ChatMessage[] GetMessages(string channelName) {
            // Returns a new array, so callers cannot change the stored list. An unknown channel
            // gives null, not an empty array.
            return _messageMap.TryGetValue(channelName, out var messages) ? messages.ToArray() : null;
        }

        public override void PurgeMessages(string channelName) {
            if (_messageMap.TryGetValue(channelName, out var messages)) {
                messages.Clear();
                _messageMap.Remove(channelName);
            }
        }

        /// <summary>
        /// Replaces the list rather than merging into it, with no ClientGuid check. A null array
        /// throws ArgumentNullException.
        /// </summary>
        public override void RefreshMessages(string channelName, ChatMessage[] messages) {
            if (_messageMap.TryGetValue(channelName, out var channelMessages)) {
                channelMessages.Clear();
                channelMessages.AddRange(messages);
            } else {
                channelMessages = new List<ChatMessage>(messages);
                _messageMap.Add(channelName, channelMessages);
            }
        }

        public override void StoreMessage(string channelName, ChatMessage message) {
            if (_messageMap.TryGetValue(channelName, out var messages)) {
                // Linear scan by ClientGuid: storing a message whose ClientGuid matches one of 3
                // stored messages leaves the count at 3.
                for (var i = 0; i < messages.Count; i++) {
                    if (messages[i].ClientGuid == message.ClientGuid) {
                        return;
                    }
                }

                messages.Add(message);
            } else {
                messages = new List<ChatMessage> { message };
                _messageMap.Add(channelName, messages);
            }
        }
    }
}
