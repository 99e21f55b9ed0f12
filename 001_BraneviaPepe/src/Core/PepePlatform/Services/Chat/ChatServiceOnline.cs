/*
 * Connects chat to Pusher and routes chat traffic through it. StartPusher runs a coroutine that
 * waits for the game item service, reads the single Pusher configuration and builds the client;
 * only after that do the public calls do anything. While the client is not connected, each public
 * call queues itself in _connectedActions, asks the client to connect, and is replayed once
 * OnConnected fires. Pusher callbacks and replayed calls are posted to one shared
 * PusherChatEventDispatcher, whose Update runs them inside Unity's frame loop. Sent messages are
 * raised locally, triggered on the channel and persisted with a SaveMessage request, and history
 * comes from a RetrieveMessages request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using JetBrains.Annotations;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Request;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Chat;
using Pepe.Client.Services.Transport.Chat;
using PusherClient;
using Thrift.Protocol;
using UnityEngine;
using MiniJSON = PusherClient.MiniJSON.Json;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Core.PepePlatform.Services.Chat {
    public class ChatServiceOnline : BaseChatService  {
        /// <summary>
        /// Runs, once per frame, actions posted from Pusher handlers and deferred calls. The queue
        /// is locked on every access because AddEvent and Clear can be called from outside Update.
        /// </summary>
        public class PusherChatEventDispatcher : MonoBehaviour {
            private readonly Queue<Action> _eventQueue;

            public PusherChatEventDispatcher() {
                _eventQueue = new Queue<Action>();
            }

            public void AddEvent(Action eventToAdd) {
                lock (_eventQueue) {
                    _eventQueue.Enqueue(eventToAdd);
                }
            }

            public void Clear() {
                lock (_eventQueue) {
                    _eventQueue.Clear();
                }
            }

            /// <summary>
            /// Unity calls this once per frame and it runs at most one action per call, so five
            /// queued actions take five frames. The action is invoked after the lock is released,
            /// so threads adding events are not blocked while it runs.
            /// </summary>
            [UsedImplicitly]
            private void Update() {
                Action e = null;
                lock (_eventQueue) {
                    if (_eventQueue.Count > 0) {
                        e = _eventQueue.Dequeue();
                    }
                }
                e?.Invoke();
            }
        }
        
        /// <summary>
        /// JSON keys of the player and system message payloads. SendMessage writes the same keys
        /// that OnReceiveMessage and OnReceiveSystemMessage read back, so both sides must match.
        /// </summary>
        private const string _messageFieldName = "message";
        private const string _playerIdFieldName = "playerId";
        private const string _playerNameFieldName = "playerName";
        /// <summary>
        /// Pusher accepts client-triggered events only when their names start with "client-".
        /// SendMessage triggers this event and OnChannelSubscription binds it.
        /// </summary>
        private const string _sendMessageEventName = "client-send-message";
        private const string _timestampFieldName = "timestamp";
        private const string _localizationKeyFieldName = "localizationKey";
        private const string _parametersFieldName = "parameters";
        private const string _deepLinkFieldName = "deepLink";
        private const string _backgroundColorFieldName = "backgroundColor";
        /// <summary>
        /// OnChannelSubscription binds this event, but nothing in this class triggers it.
        /// </summary>
        private const string _sendSystemMessageEventName = "client-send-system-message";
        /// <summary>
        /// Holds the callbacks waiting for a pending subscription, keyed by channel. Each list is
        /// taken from the pool in SubscribeToChannel and returned with Dispose in
        /// OnChannelSubscription.
        /// </summary>
        private readonly Dictionary<Channel, PooledList<Action<string>>> _channelSubscriptionMap;
        /// <summary>
        /// Reused for every outgoing message. It must be empty before SendMessage adds keys,
        /// because Dictionary.Add throws on a key that is already present.
        /// </summary>
        private readonly Dictionary<string, object> _jsonMessageBuilder;
        /// <summary>
        /// Holds calls deferred until the client connects. It is locked because the public methods
        /// fill it while OnConnected and OnConnectionStateChanged empty it.
        /// </summary>
        private readonly Queue<Action> _connectedActions;
        /// <summary>
        /// Static, so one dispatcher object serves every instance. PusherSetup creates it lazily
        /// and Dispose destroys it.
        /// </summary>
        private static PusherChatEventDispatcher _eventDispatcher;

        private Pusher _pusherClient;
        private TimeSpan _initializeTime;
        private bool _isPusherStarted;
        /// <summary>
        /// Set while the PusherSetup coroutine is running, so StartPusher does not start a second
        /// one.
        /// </summary>
        private bool _isStartingPusher;

        public ChatServiceOnline(ClientServices pParent) : base(pParent) {
            _channelSubscriptionMap = new Dictionary<Channel, PooledList<Action<string>>>();
            _jsonMessageBuilder = new Dictionary<string, object>();
            _connectedActions = new Queue<Action>();

            // The setting is static, so it silences logging for every Pusher client created
            // afterwards.
            PusherSettings.LogLevel = PusherSettings.ELogLevel.None;
        }

        public override bool IsPusherStarted => _isPusherStarted;

        public override void AfterInitialize() {
        }

        /// <summary>
        /// Unsubscribes every channel before disconnecting, then destroys the shared dispatcher, so
        /// its queued actions never run.
        /// </summary>
        public override void Dispose() {
            UnsubscribeFromAllChannels();

            // Only a connected client is disconnected. A null client, such as after a failed
            // connection, skips this step.
            if (_pusherClient is { State: ConnectionState.Connected }) {
                DisconnectPusherClient();
            }

            // Unity's bool conversion is false for a destroyed object as well as for null.
            if (_eventDispatcher) {
                UnityEngine.Object.Destroy(_eventDispatcher.gameObject);
                _eventDispatcher = null;
            }

            base.Dispose();
        }

        public override void DisconnectPusherClient() {
            if (_pusherClient != null) {
                _pusherClient.Disconnect();
            }
        }

        private void UnsubscribeFromAllChannels() {
            if (_pusherClient?.Channels != null) {
                // The names are copied to an array first, so the loop does not enumerate Channels
                // directly while each channel unsubscribes.
                var channelNames = _pusherClient.Channels.Select(c => c.Key).ToArray();
                for (var i = 0; i < channelNames.Length; i++) {
                    _pusherClient.Channels[channelNames[i]].Unsubscribe();
                }
            }
        }

        /// <summary>
        /// Reports Ready at once; the Pusher client is only created later, by StartPusher.
        /// </summary>
        public override void Initialize() {
            Status = EStatus.Ready;
        }

        public override void StartPusher() {
            if (_isStartingPusher || IsPusherStarted) {
                return;
            }

            EventProxy.StartCoroutine(PusherSetup());
        }

        private IEnumerator PusherSetup() {
            _isPusherStarted = false;
            _isStartingPusher = true;

            // The duration reported to analytics runs from here and includes the frames spent
            // waiting below.
            var start = DateTime.Now;
            var gameitemService = _parent.Get<BaseGameItemService>();

            var pusherConfigList = new List<GIPusherConfig>();
            // Waits one frame at a time, and stops as soon as the service is Ready or already
            // holds the Pusher configuration type.
            while (gameitemService.Status != EStatus.Ready && !gameitemService.HasType(GameItemType.PusherConfiguration)) {
                yield return null;
            }

            gameitemService.GetGameItemsByType(pusherConfigList, GameItemType.PusherConfiguration);

            // Exactly one configuration is required. With zero or several, the error is logged, a
            // failed initialization is reported, and the coroutine ends without creating a client,
            // so IsPusherStarted stays false.
            if (pusherConfigList.Count != 1) {
                var msg = pusherConfigList.Count < 1 ? "No" : "Multiple";
                Debug.LogError(msg + " Pusher configurations found in GameItems. Chat will be disabled.");
                AnalyticsInitComplete = true;
                AnalyticsInitSuccess = false;
                ChatServiceInitialization();
                yield break;
            }

            // The dispatcher GameObject survives scene loads, and a new one is created only when
            // none exists.
            if (!_eventDispatcher) {
                var eventDispatcherObject = new GameObject("ChatServiceEventDispatcher");
                UnityEngine.Object.DontDestroyOnLoad(eventDispatcherObject);
                _eventDispatcher = eventDispatcherObject.AddComponent<PusherChatEventDispatcher>();
            }

            var config = pusherConfigList[0];
            var pusherSettings = new PusherSettings(config.AppKey, true, config.AuthUri);
            _pusherClient = new Pusher(pusherSettings);
            // Both handlers are attached before _isPusherStarted is set, so no call can reach
            // HandlePusherConnection and Connect without them.
            _pusherClient.Connected += OnConnected;
            _pusherClient.ConnectionStateChanged += OnConnectionStateChanged;
            _initializeTime = DateTime.Now - start;
            AnalyticsInitSuccess = true;
            AnalyticsInitComplete = true;
            ChatServiceInitialization();
            _isPusherStarted = true;
            _isStartingPusher = false;
        }

        private void ChatServiceInitialization() {
            // Reports the success flag, the setup duration in whole milliseconds, and
            // DateTime.Now.Millisecond, which is only the 0 to 999 millisecond part of the current
            // second.
            AnalyticsManager.Instance.AddChatServiceInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }

        public override void RetrieveMessages(string channelName, Action<string, ChatMessage[]> callback) {
            // A call made before setup finishes, or with a missing or failed client, returns
            // without ever invoking the callback.
            if (!IsPusherStarted) {
                return;
            }

            if (_pusherClient == null || _pusherClient.State == ConnectionState.Failed) {
                Debug.LogError("Pusher client was not initialized correctly.");
                return;
            }

            // While the client is not connected, the call is queued to rerun itself with the same
            // arguments after OnConnected, and a connection attempt is started.
            if (_pusherClient.State != ConnectionState.Connected) {
                lock (_connectedActions) {
                    _connectedActions.Enqueue(() => {
                        RetrieveMessages(channelName, callback);
                    });
                }
                HandlePusherConnection();
                return;
            }

            // On success the callback gets the channel name and the merged, sorted history. On
            // error it gets null for both, and the error is reported as critical.
            Action<TRetrieveMessagesResponse> success = response => {
                OnRetrieveMessagesSuccess(response, channelName, callback);
            };

            Action<ErrorResponse> error = response => {
                OnErrorResponse(response, callback);
            };

            var req = new TRetrieveMessagesRequest {
                ChannelName = channelName
            };

            // OnParsedResponse also runs for this response and updates the inventory cache and the
            // leaderboard deltas.
            var request = new RetrieveMessages(req, success, error, OnParsedResponse);
            PepePlatformFacade.Instance().MakeRequest(request, false);
        }

        public override void SendMessage(string channelName, ChatMessage message, Action<bool> callback) {
            // As in RetrieveMessages, the callback is not invoked before start or when the client
            // is missing or failed.
            if (!IsPusherStarted) {
                return;
            }

            if (_pusherClient == null || _pusherClient.State == ConnectionState.Failed) {
                Debug.LogError("Pusher client was not initialized correctly.");
                return;
            }

            if (_pusherClient.State != ConnectionState.Connected) {
                lock (_connectedActions) {
                    _connectedActions.Enqueue(() => {
                        SendMessage(channelName, message, callback);
                    });
                }
                HandlePusherConnection();
                return;
            }


            // A channel that is unknown or not yet subscribed gets false at once, and nothing is
            // sent or saved.
            if (!_pusherClient.Channels.TryGetValue(channelName, out var existingChannel)) {
                callback?.Invoke(false);
                return;
            }

            if (!existingChannel.IsSubscribed) {
                callback?.Invoke(false);
                return;
            }

            // Builds a payload with playerId, playerName, message and timestamp. The Clear after
            // serializing keeps the next send from throwing on duplicate keys.
            _jsonMessageBuilder.Add(_playerIdFieldName, message.PlayerId);
            _jsonMessageBuilder.Add(_playerNameFieldName, message.PlayerName);
            _jsonMessageBuilder.Add(_messageFieldName, message.Message);
            _jsonMessageBuilder.Add(_timestampFieldName, message.Timestamp);

            var serializedMessage = MiniJSON.Serialize(_jsonMessageBuilder);
            existingChannel.Trigger(_sendMessageEventName, serializedMessage);
            _jsonMessageBuilder.Clear();
            // The sender's own message is raised locally right away. The callback's true or false
            // comes only from SaveMessage.
            FireChatMessageReceivedEvent(channelName, message);

            SaveMessage(message.Message, channelName, callback);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for channel types other than Global, Personal and
        /// Alliance. The name is the type's prefix followed directly by id, with no separator.
        /// </summary>
        public override string GetChannelName(EChatChannelType channelType, string id) {
            string prefix = ChannelTypeConstants.channelTypePrefixes[ToThriftChannelType(channelType)];
            return prefix + id;
        }

        public override bool IsSubscribedToChannel(string channelName) {
            if (!IsPusherStarted) {
                return false;
            }

            if (_pusherClient == null || _pusherClient.State == ConnectionState.Failed) {
                Debug.LogError("Pusher client was not initialized correctly.");
                return false;
            }

            // Returns false whenever the client is not connected, whatever channels were
            // subscribed earlier.
            if (_pusherClient.State != ConnectionState.Connected) {
                return false;
            }

            return _pusherClient.Channels.TryGetValue(channelName, out var existingChannel) && existingChannel.IsSubscribed;
        }

        /// <summary>
        /// The callback receives the channel name once subscribed, or null on failure. When the
        /// channel is already subscribed it is called synchronously; otherwise it runs later
        /// through the dispatcher.
        /// </summary>
        public override void SubscribeToChannel(string channelName, Action<string> callback) {
            if (!IsPusherStarted) {
                callback?.Invoke(null);
                return;
            }

            if (_pusherClient == null || _pusherClient.State == ConnectionState.Failed) {
                Debug.LogError("Pusher client was not initialized correctly.");
                callback?.Invoke(null);
                return;
            }

            if (_pusherClient.State != ConnectionState.Connected) {
                lock (_connectedActions) {
                    _connectedActions.Enqueue(() => {
                        SubscribeToChannel(channelName, callback);
                    });
                }
                HandlePusherConnection();
                return;
            }

            var channel = _pusherClient.Subscribe(channelName);

            if (channel == null) {
                callback?.Invoke(null);
                return;
            }

            if (channel.IsSubscribed) {
                callback?.Invoke(channel.Name);
                return;
            }

            // Several calls for the same pending channel add their callbacks to one list, and all
            // of them run when the subscription completes.
            channel.OnSubscription += OnChannelSubscription;

            if (!_channelSubscriptionMap.TryGetValue(channel, out var callbackList)) {
                callbackList = PooledList<Action<string>>.Get();
                _channelSubscriptionMap.Add(channel, callbackList);
            }

            callbackList.Add(callback);
        }

        public override void UnsubscribeFromChannel(string channelName, Action<string> callback, bool ignoreChannelNotFound = false) {
            if (!IsPusherStarted) {
                callback?.Invoke(null);
                return;
            }

            if (_pusherClient == null || _pusherClient.State == ConnectionState.Failed) {
                Debug.LogError("Pusher client was not initialized correctly.");
                callback?.Invoke(null);
                return;
            }

            // The deferred call passes only channelName and callback, so it runs with
            // ignoreChannelNotFound at its default of false.
            if (_pusherClient.State != ConnectionState.Connected) {
                lock (_connectedActions) {
                    _connectedActions.Enqueue(() => {
                        UnsubscribeFromChannel(channelName, callback);
                    });
                }
                HandlePusherConnection();
                return;
            }

            // The callback gets channelName when the channel was known, and null otherwise.
            if (_pusherClient.Channels.TryGetValue(channelName, out var existingChannel)) {
                existingChannel.Unsubscribe();
                callback?.Invoke(channelName);
            } else {
                if (!ignoreChannelNotFound) {
                    Debug.LogErrorFormat("Attempting to unsubscribe from an unknown channel. channelName = {0}", channelName);
                }

                callback?.Invoke(null);
            }
        }

        private void HandlePusherConnection() {
            if (!IsPusherStarted) {
                return;
            }

            // Skips Connect while a connection attempt is already under way, because every
            // deferred call comes through here and would otherwise start another attempt.
            if (_pusherClient.State != ConnectionState.Connecting) {
                _pusherClient.Connect();
            }
        }

        /// <summary>
        /// Runs when a pending subscription completes. The handler removes itself, posts every
        /// waiting callback to the dispatcher with the channel name, returns the pooled list, and
        /// only then binds the message events.
        /// </summary>
        private void OnChannelSubscription(object senderChannel) {
            var channel = (Channel) senderChannel;
            channel.OnSubscription -= OnChannelSubscription;
            var channelName = channel.Name;
            var callbackList = _channelSubscriptionMap[channel];

            for (var i = 0; i < callbackList.Count; i++) {
                var subItem = callbackList[i];
                // Null callbacks stored by SubscribeToChannel are skipped.
                if (subItem != null) {
                    _eventDispatcher.AddEvent(() => { subItem(channelName); });
                }
            }

            callbackList.Dispose();
            _channelSubscriptionMap.Remove(channel);

            // Both handlers close over this channel. Incoming events therefore know their channel,
            // even though the payload fields read carry no channel name.
            Action<object> messageCallback = message => {
                OnReceiveMessage(channel, message);
            };
            channel.Bind(_sendMessageEventName, messageCallback);

            Action<object> systemMessageCallback = message => {
                OnReceiveSystemMessage(channel, message);
            };
            channel.Bind(_sendSystemMessageEventName, systemMessageCallback);
        }

        /// <summary>
        /// Hands every deferred call to the dispatcher instead of running it here. Each replay
        /// reruns its public method inside Update, where the connection state is checked again.
        /// </summary>
        private void OnConnected(object sender) {
            lock (_connectedActions) {
                while (_connectedActions.Count > 0) {
                    var action = _connectedActions.Dequeue();
                    _eventDispatcher.AddEvent(action);
                }
            }
        }

        /// <summary>
        /// On failure the client is discarded and all pending work is dropped, so those callbacks
        /// never run. With _isPusherStarted false, later calls return early until StartPusher
        /// builds a new client.
        /// </summary>
        private void OnConnectionStateChanged(object sender, ConnectionState connectionState) {
            if (connectionState == ConnectionState.Failed) {
                _isPusherStarted = false;
                _pusherClient = null;
                lock (_connectedActions) {
                    _connectedActions.Clear();
                }
                _eventDispatcher.Clear();
            }
        }

        /// <summary>
        /// Converts the raw error into a chat service error and reports it as critical. It then
        /// completes the caller with default values: false for Action&lt;bool&gt;, and null for
        /// strings and arrays.
        /// </summary>
        private void OnErrorResponse<T1>(ErrorResponse errorResponse, Action<T1> callback) {
            var normalizedError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Chat, errorResponse);
            NotifyCriticalError(normalizedError);

            callback?.Invoke(default(T1));
        }

        private void OnErrorResponse<T1, T2>(ErrorResponse errorResponse, Action<T1, T2> callback) {
            var normalizedError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Chat, errorResponse);
            NotifyCriticalError(normalizedError);

            callback?.Invoke(default(T1), default(T2));
        }

        /// <summary>
        /// Shared by both requests. It applies the parsed response to the player inventory cache
        /// and dispatches its event leaderboard deltas.
        /// </summary>
        private void OnParsedResponse(ParsedServiceResponse parsedResponse) {
            _parent.Get<IPlayerInventory>().CacheUpdate(parsedResponse, true);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);
        }

        private static ChatMessageType GetPlayerMessageChatType(string playerId) {
            return IsLocalMessage(playerId) ? ChatMessageType.LocalPlayerMessage : ChatMessageType.OtherPlayerMessage;
        }

        /// <summary>
        /// Ordinal comparison against the account owner id. A null id counts as local only if Owner
        /// is also null.
        /// </summary>
        private static bool IsLocalMessage(string localPlayerId) {
            return string.Equals(localPlayerId, AccountSystem.Instance.Owner);
        }

        private void OnReceiveMessage(Channel channel, object objMessage) {
            if (!channel.IsSubscribed) {
                return;
            }

            // The payload must be a parsed JSON object. A missing key throws KeyNotFoundException,
            // and a value of another type throws InvalidCastException.
            var dictMessage = (Dictionary<string, object>) objMessage;
            var playerId = (string)dictMessage[_playerIdFieldName];

            // The timestamp must be a boxed double to unbox. The second cast then truncates it, so
            // 1700.0 becomes 1700.
            var message = new ChatMessage(
                playerId,
                (string)dictMessage[_messageFieldName],
                (long) (double) dictMessage[_timestampFieldName],
                GetPlayerMessageChatType(playerId),
                (string) dictMessage[_playerNameFieldName]);

            var channelName = channel.Name;

            // Raised through the dispatcher, so subscribers are notified inside Update.
            _eventDispatcher.AddEvent(
                delegate { FireChatMessageReceivedEvent(channelName, message); });
        }

        private void OnReceiveSystemMessage(Channel channel, object objMessage) {
            if (!channel.IsSubscribed) {
                return;
            }

            var dictMessage = (Dictionary<string, object>) objMessage;
            var parameters = (List<object>) dictMessage[_parametersFieldName];
            // A null parameters value becomes an empty list. Cast<string> throws if any element is
            // not a string.
            List<string> stringParameters = parameters != null ? parameters.Cast<string>().ToList() : new List<string>();

            var message = new ChatMessage(
                (string) dictMessage[_playerIdFieldName],
                (string) dictMessage[_localizationKeyFieldName],
                (long) (double) dictMessage[_timestampFieldName],
                ChatMessageType.SystemMessage,
                (string) dictMessage[_deepLinkFieldName],
                (string) dictMessage[_backgroundColorFieldName],
                stringParameters);

            var channelName = channel.Name;

            _eventDispatcher.AddEvent(
                delegate { FireChatMessageReceivedEvent(channelName, message); });
        }

        private void OnRetrieveMessagesSuccess(TRetrieveMessagesResponse response, string channelName,
                                               Action<string, ChatMessage[]> successCallback) {
            // Null lists count as empty.
            var channelMessagesCount = 0;
            var systemMessagesCount = 0;

            if (response.ChannelMessages != null) {
                channelMessagesCount = response.ChannelMessages.Count;
            }

            if (response.SystemMessages != null) {
                systemMessagesCount = response.SystemMessages.Count;
            }

            // Channel messages fill the front of the array and system messages follow. For
            // example, 2 channel messages and 1 system message take indices 0 to 1 and 2.
            var chatMessages = new ChatMessage[channelMessagesCount + systemMessagesCount];

            for (var i = 0; i < channelMessagesCount; i++) {
                var channelMessage = response.ChannelMessages[i];
                
                chatMessages[i] = new ChatMessage(
                    channelMessage.PlayerIdentifier,
                    channelMessage.Message,
                    channelMessage.Timestamp,
                    GetPlayerMessageChatType(channelMessage.PlayerIdentifier),
                    channelMessage.PlayerName);
            }

            for (var i = 0; i < systemMessagesCount; i++) {
                var systemMessage = response.SystemMessages[i];

                chatMessages[i + channelMessagesCount] = new ChatMessage(
                    systemMessage.PlayerIdentifier,
                    systemMessage.LocalizationKey,
                    systemMessage.Timestamp,
                    ChatMessageType.SystemMessage,
                    systemMessage.Deeplink,
                    systemMessage.BackgroundColor,
                    systemMessage.Parameters);
            }

            // OrderBy sorts by Timestamp and is stable, so for equal timestamps channel messages
            // stay ahead of system messages.
            chatMessages = chatMessages.OrderBy(m => m.Timestamp).ToArray();
            successCallback?.Invoke(channelName, chatMessages);
        }

        private void OnSaveMessageSuccess(Action<bool> callback) {
            callback?.Invoke(true);
        }

        private void SaveMessage(string message, string channelName, Action<bool> callback) {
            // Only success yields true; the error path calls back with false through
            // OnErrorResponse.
            Action<TBase> success = response => {
                OnSaveMessageSuccess(callback);
            };

            Action<ErrorResponse> error = response => {
                OnErrorResponse(response, callback);
            };

            // Only the channel and the message text are sent. The player id, name and timestamp
            // are not part of the request.
            var req = new TSaveMessageRequest {
                ChannelName = channelName,
                Message = message
            };

            var request = new SaveMessage(req, success, error, OnParsedResponse);
            PepePlatformFacade.Instance().MakeRequest(request, false);
        }

        /// <summary>
        /// Maps the client enum to the Thrift enum used as the key into the prefix table. Any other
        /// value throws.
        /// </summary>
        private static TEChannelType ToThriftChannelType(EChatChannelType channelType) {
            switch (channelType) {
                case EChatChannelType.Global:
                    return TEChannelType.GLOBAL;
                case EChatChannelType.Personal:
                    return TEChannelType.PERSONAL;
                case EChatChannelType.Alliance:
                    return TEChannelType.ALLIANCE;
                default:
                    throw new ArgumentOutOfRangeException(nameof(channelType), channelType,
                                                      "Invalid channel type: " + channelType);
            }
        }
    }
}
