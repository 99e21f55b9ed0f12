/*
 * Chat view logic shared by channel-specific chats. A subclass supplies the channel id and
 * connects the two handlers to a chat source. Messages for other channels are ignored. Each
 * message is converted with the localization service and dropped if its body is invalid. A single
 * new message is pushed into ChatMessages on its own, while a refresh rebuilds the whole list,
 * pushes it and ends the loading state. The send button is enabled only when the field has text.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Util;
using Frictionless;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.Chat
{
    public abstract class AbstractChatViewModel : ViewModel
    {
        /// <summary>
        /// Holds either one ChatMessageData for a new message or the whole list after a refresh.
        /// </summary>
        public PropertyBinding<object> ChatMessages;
        public PropertyBinding<string> MessageField;
        public PropertyBinding<bool> SendButtonEnabled;
        public PropertyBinding<bool> LoadingChat;

        /// <summary>
        /// Resolved on first use, not when the view model is built.
        /// </summary>
        private readonly LazyObject<LocalizationService> _localizationService;
        /// <summary>
        /// Reused across refreshes. The same list instance is assigned to the binding each time.
        /// </summary>
        private readonly List<ChatMessageData> _chatMessages;

        protected abstract string _chatChannelId { get; }

        protected AbstractChatViewModel()
        {
            _localizationService = new LazyObject<LocalizationService>(ServiceFactory.Instance.Resolve<LocalizationService>);
            _chatMessages = new List<ChatMessageData>();
        }

        public abstract void OnSendChatMessageClick();

        public void MessageFieldChanged(string currentText)
        {
            MessageField.Value = currentText;
            // An empty or null text disables sending.
            SendButtonEnabled.Value = !string.IsNullOrEmpty(currentText);
        }

        protected void ChatMessageReceived(string channelName, ChatMessage message)
        {
            if (string.Equals(channelName, _chatChannelId))
            {
                var messageData = message.ToChatMessageData(_localizationService.Value);

                // Invalid messages are skipped without touching the binding.
                if (!messageData.MessageBody.IsValid)
                    return;

                ChatMessages.Value = messageData;
            }
        }

        protected void ChatMessagesRefreshed(string channelName, ChatMessage[] messages)
        {
            if (string.Equals(channelName, _chatChannelId))
            {
                // Cleared so a refresh replaces the shown history instead of adding to it.
                _chatMessages.Clear();

                for (var i = 0; i < messages.Length; ++i)
                {
                    var messageData = messages[i].ToChatMessageData(_localizationService.Value);

                    if (!messageData.MessageBody.IsValid)
                        continue;

                    _chatMessages.Add(messageData);
                }

                ChatMessages.Value = _chatMessages;
                // Loading ends only when the refresh is for this channel.
                LoadingChat.Value = false;
            }
        }
    }
}
