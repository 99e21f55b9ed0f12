// Stand-in for the Pusher client (Pusher, Channel, PusherSettings, MiniJSON): there is no Pusher service to reach, so a connection attempt fails and says so; see README.md.
using System;
using System.Collections.Generic;

namespace PusherClient
{
    public class PusherSettings
    {
        public enum ELogLevel
        {
            None,
            Error,
            Warning,
            Verbose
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

    public class Pusher
    {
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

        /// <summary>No transport exists here: the attempt goes Connecting, then Failed.</summary>
        public void Connect()
        {
            ChangeState(ConnectionState.Connecting);
            ChangeState(ConnectionState.Failed);
        }

        public void Disconnect()
        {
            foreach (var channel in Channels.Values)
            {
                channel.Unsubscribe();
            }
            ChangeState(ConnectionState.Disconnected);
        }

        /// <summary>The channel of that name; it is subscribed only over a live connection, which never comes.</summary>
        public Channel Subscribe(string channelName)
        {
            Channel channel;
            if (!Channels.TryGetValue(channelName, out channel))
            {
                channel = new Channel(channelName);
                Channels[channelName] = channel;
            }
            return channel;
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
    }

    public class Channel
    {
        private readonly Dictionary<string, List<Action<object>>> _listeners = new Dictionary<string, List<Action<object>>>();

        public event SubscriptionEventHandler OnSubscription;

        internal Channel(string name)
        {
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

        /// <summary>Client events go out only on a subscribed channel; with no connection nothing is sent.</summary>
        public void Trigger(string eventName, object data)
        {
        }

        public void Unsubscribe()
        {
            IsSubscribed = false;
            _listeners.Clear();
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
