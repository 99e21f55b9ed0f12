/*
 * Alliance chat view. On show it builds the channel name from the player's alliance id, hooks the
 * facade's refresh and message events, subscribes to the channel and requests its message list. It
 * schedules a forced reload for the next frame when the chat is still loading or the reload flag
 * is set, and does the same when the app resumes with that flag set. LoadingChat starts true in
 * Start and is cleared when a refresh for this channel arrives. Sending requires a facade,
 * non-empty text, a channel subscription and no load in progress.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Chat
{
    public class AllianceChatViewModel : AbstractChatViewModel
    {
        private string _allianceChannelId;
        private ChatFacade _chatFacade;

        /// <summary>
        /// Set in OnShow. It is null before the first show.
        /// </summary>
        protected override string _chatChannelId => _allianceChannelId;

        void OnApplicationPause(bool pauseStatus)
        {
            // A pauseStatus of false means the app is resuming.
            if (!pauseStatus && PusherConnectionControl.NeedToReloadChat)
            {
                ReloadChatMessagesNextFrame();
            }
        }

        private void Start()
        {
            // Sending stays blocked until the first refresh for this channel arrives.
            LoadingChat.Value = true;
        }

        public override void OnShow()
        {
            base.OnShow();

            _chatFacade = ServiceFactory.Instance.Resolve<ChatFacade>();

            var playerAlliance = ServiceFactory.Instance.Resolve<AllianceFacade>().PlayerItemAlliance;
            // Reads AllianceId from the player's alliance, so the player must be in one.
            _allianceChannelId = _chatFacade.GetChannelName(EChatChannelType.Alliance, playerAlliance.AllianceId);

            _chatFacade.ChatMessagesRefreshed += ChatMessagesRefreshed;
            _chatFacade.ChatMessageReceived += ChatMessageReceived;

            _chatFacade.SubscribeToChannel(_chatChannelId);
            _chatFacade.ReloadChatList(_chatChannelId);

            // The list was just requested, and a delayed forced reload is added on top when
            // loading is unfinished or the flag is set.
            if (LoadingChat.Value || PusherConnectionControl.NeedToReloadChat)
            {
                ReloadChatMessagesNextFrame();
            }
        }

        [ContextMenu("Run_ReloadChatMessagesNextFrame")]
        void ReloadChatMessagesNextFrame()
        {
            // Defers the reload by one frame.
            EventProxy.InvokeNextFrame(DelayedLoadChatMessages);
        }

        private void DelayedLoadChatMessages()
        {
            if (PusherConnectionControl.NeedToReloadChat)
            {
                // Clearing the flag allows only one forced reload per flagged event. Setting
                // loading blocks sending until the new list arrives.
                PusherConnectionControl.NeedToReloadChat = false;
                LoadingChat.Value = true;
            }

            var chatFacade = ServiceFactory.Instance.Resolve<ChatFacade>();
			chatFacade.ReloadChatList(_chatChannelId, true);
        }

        public override void OnHide()
        {
            base.OnHide();

            // Uses the facade stored by OnShow, so OnShow must have run first.
            _chatFacade.ChatMessagesRefreshed -= ChatMessagesRefreshed;
            _chatFacade.ChatMessageReceived -= ChatMessageReceived;
        }

        public override void OnSendChatMessageClick()
        {
            // The facade null check comes first, so the subscription query is never made on null.
            bool isSubscribed = _chatFacade != null && _chatFacade.IsSubscribedToChannel(_chatChannelId);
            if (_chatFacade == null || string.IsNullOrEmpty(MessageField.Value) || !isSubscribed || LoadingChat.Value)
            {
                return;
            }

            _chatFacade.SendChatMessage(_chatChannelId, MessageField.Value);
            // Clearing through MessageFieldChanged also disables the send button.
            MessageFieldChanged(string.Empty);
        }
    }
}
