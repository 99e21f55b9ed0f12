// Stand-in for the Pusher client (Pusher, Channel, PusherSettings, MiniJSON): Pusher's service can't be had, so the client connects to a channel service on this machine (the game server stand-in's, at the host of the settings' AuthUri, which the game's Pusher configuration points at); see README.md.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace PusherClient
{
    public class PusherSettings
    {
        public enum ELogLevel
        {
            None,
            Error,
            Warning
        }

        public static ELogLevel LogLevel { get; set; }

        public PusherSettings(string appKey, bool encrypted, string authUri)
        {
            AppKey = appKey;
            Encrypted = encrypted;
            AuthUri = authUri;
        }

        public string AppKey { get; private set; }

        public bool Encrypted { get; private set; }

        public string AuthUri { get; private set; }
    }

    /// <summary>
    /// A connection to the channel service: a WebSocket to /pusher/app/&lt;app key&gt; of the AuthUri's host (wss when
    /// encrypted), speaking Pusher's protocol: the connection established, subscriptions, client events. What the service
    /// sends is raised on the frame loop, in order, as the SDK's events are.
    /// </summary>
    public class Pusher
    {
        private ClientWebSocket _socket;

        public event ConnectedEventHandler Connected;

        public event ConnectionStateChangedEventHandler ConnectionStateChanged;

        public Pusher(PusherSettings settings)
        {
            Settings = settings;
            State = ConnectionState.Initialized;
            Channels = new Dictionary<string, Channel>();
        }

        public PusherSettings Settings { get; private set; }

        public ConnectionState State { get; private set; }

        public Dictionary<string, Channel> Channels { get; private set; }

        /// <summary>Connecting, then Connected once the service establishes the connection (Failed when it can't be reached).</summary>
        public void Connect()
        {
            PusherDispatcher.Ensure();
            ChangeState(ConnectionState.Connecting);
            var socket = new ClientWebSocket();
            socket.Options.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => EngineLoop.Trusts(certificate, errors);
            _socket = socket;
            // The query is cleared, so no protocol version or client name is sent. Pusher's
            // clients send both in the connection's query.
            var address = new UriBuilder(new Uri(Settings.AuthUri)) { Scheme = Settings.Encrypted ? "wss" : "ws", Path = "/pusher/app/" + Settings.AppKey, Query = "" };
            Task.Run(async () =>
            {
                try
                {
                    await socket.ConnectAsync(address.Uri, CancellationToken.None);
                    for (JObject message = await Receive(socket); message != null; message = await Receive(socket))
                    {
                        JObject received = message;
                        PusherDispatcher.Post(() => OnMessage(socket, received));
                    }
                }
                catch (Exception error)
                {
                    if (PusherSettings.LogLevel >= PusherSettings.ELogLevel.Error) Debug.LogError("Pusher: " + error.Message);
                }

                PusherDispatcher.Post(() =>
                {
                    if (_socket == socket) ChangeState(State == ConnectionState.Connecting ? ConnectionState.Failed : ConnectionState.Disconnected);
                });
            });
        }

        public void Disconnect()
        {
            foreach (var channel in Channels.Values)
            {
                channel.Unsubscribe();
            }

            ClientWebSocket socket = _socket;
            _socket = null;
            if (socket != null && socket.State == WebSocketState.Open)
            {
                socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }

            ChangeState(ConnectionState.Disconnected);
        }

        /// <summary>The channel of that name, subscribed at the service now if connected, else once connected.</summary>
        public Channel Subscribe(string channelName)
        {
            Channel channel;
            if (!Channels.TryGetValue(channelName, out channel))
            {
                channel = new Channel(this, channelName);
                Channels[channelName] = channel;
            }

            if (!channel.IsSubscribed && State == ConnectionState.Connected)
            {
                // Subscribes with only the channel name. No auth is fetched from AuthUri for
                // private or presence channels, as Pusher's clients do before sending
                // pusher:subscribe.
                Send("pusher:subscribe", null, new JObject { ["channel"] = channelName });
            }

            return channel;
        }

        internal void Send(string eventName, string channel, JToken data)
        {
            var message = new JObject { ["event"] = eventName, ["data"] = data };
            if (channel != null) message["channel"] = channel;
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            ClientWebSocket socket = _socket;
            try
            {
                if (socket != null && socket.State == WebSocketState.Open) socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (WebSocketException)
            {
                // The connection is going; its end is reported by the receiving side.
            }
        }

        private void OnMessage(ClientWebSocket socket, JObject message)
        {
            if (_socket != socket) return;
            string eventName = (string)message["event"];
            Channel channel;
            Channels.TryGetValue((string)message["channel"] ?? string.Empty, out channel);
            // A message for no known channel is dropped, including pusher:ping, unless it is the
            // connection being established. Pusher's clients answer a ping with pusher:pong.
            if (eventName == "pusher:connection_established")
            {
                ChangeState(ConnectionState.Connected);
                foreach (Channel pending in Channels.Values.Where(c => !c.IsSubscribed).ToList()) Subscribe(pending.Name);
            }
            else if (channel != null && eventName == "pusher_internal:subscription_succeeded")
            {
                channel.Subscribed();
            }
            else if (channel != null)
            {
                channel.Raise(eventName, Parse(message["data"]));
            }
        }

        private void ChangeState(ConnectionState state)
        {
            if (State == state)
            {
                return;
            }

            State = state;
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(this, state);
            }

            if (state == ConnectionState.Connected && Connected != null)
            {
                Connected(this);
            }
        }

        /// <summary>An event's data as the SDK hands it to a listener: objects as dictionaries, arrays as lists, numbers as doubles.</summary>
        private static object Parse(JToken data)
        {
            if (data != null && data.Type == JTokenType.String)
            {
                string text = (string)data;
                try
                {
                    data = text.TrimStart().StartsWith("{") || text.TrimStart().StartsWith("[") ? JToken.Parse(text) : data;
                }
                catch (JsonException)
                {
                    return text;
                }
            }

            switch (data == null ? JTokenType.Null : data.Type)
            {
                case JTokenType.Object:
                    return ((JObject)data).Properties().ToDictionary(p => p.Name, p => Parse(p.Value));
                case JTokenType.Array:
                    return data.Select(Parse).ToList();
                case JTokenType.Integer:
                case JTokenType.Float:
                    return (double)data;
                case JTokenType.Null:
                    return null;
                default:
                    return ((JValue)data).Value;
            }
        }

        /// <summary>The next message of the connection; null once it closes.</summary>
        private static async Task<JObject> Receive(ClientWebSocket socket)
        {
            var bytes = new System.IO.MemoryStream();
            var buffer = new byte[4096];
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close) return null;
                bytes.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return JObject.Parse(Encoding.UTF8.GetString(bytes.ToArray()));
        }
    }

    public class Channel
    {
        private readonly Pusher _pusher;
        private readonly Dictionary<string, List<Action<object>>> _listeners = new Dictionary<string, List<Action<object>>>();

        public event SubscriptionEventHandler OnSubscription;

        internal Channel(Pusher pusher, string name)
        {
            _pusher = pusher;
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsSubscribed { get; private set; }

        public void Bind(string eventName, Action<object> listener)
        {
            List<Action<object>> listeners;
            if (!_listeners.TryGetValue(eventName, out listeners))
            {
                listeners = new List<Action<object>>();
                _listeners[eventName] = listeners;
            }

            listeners.Add(listener);
        }

        /// <summary>A client event: the service hands it to the channel's other subscribers.</summary>
        public void Trigger(string eventName, object data)
        {
            if (IsSubscribed) _pusher.Send(eventName, Name, data is string ? (string)data : JToken.FromObject(data));
        }

        public void Unsubscribe()
        {
            if (IsSubscribed) _pusher.Send("pusher:unsubscribe", null, new JObject { ["channel"] = Name });
            IsSubscribed = false;
            _listeners.Clear();
        }

        internal void Subscribed()
        {
            IsSubscribed = true;
            if (OnSubscription != null)
            {
                OnSubscription(this);
            }
        }

        internal void Raise(string eventName, object data)
        {
            List<Action<object>> listeners;
            if (!IsSubscribed || !_listeners.TryGetValue(eventName, out listeners)) return;
            foreach (Action<object> listener in listeners.ToList()) listener(data);
        }
    }

    /// <summary>Runs what the connections receive on the frame loop, in the order received.</summary>
    internal class PusherDispatcher : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();
        private static PusherDispatcher _instance;

        internal static void Ensure()
        {
            if (_instance) return;
            var dispatcher = new GameObject("PusherDispatcher");
            DontDestroyOnLoad(dispatcher);
            _instance = dispatcher.AddComponent<PusherDispatcher>();
        }

        internal static void Post(Action action)
        {
            Queue.Enqueue(action);
        }

        private void Update()
        {
            Action action;
            while (Queue.TryDequeue(out action)) action();
        }
    }
}

namespace PusherClient.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}
