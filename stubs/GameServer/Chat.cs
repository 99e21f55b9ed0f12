// Stand-in for the game's server: the chat (the messages kept per channel) and the channel service that the Pusher stand-in (stubs/PusherClient) connects to in Pusher's place.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pepe.Client.Services.Service.Chat;
using Pepe.Client.Services.Transport.Chat;
using Pepe.Client.Services.Transport.error;

namespace GameServer
{
    /// <summary>
    /// The chat: RetrieveMessages answers the messages saved to a channel, SaveMessage saves the player's (an alliance's
    /// channel is its members' only). The channel service answers a WebSocket at /pusher/app/&lt;app key&gt; with the part
    /// of Pusher's protocol that the game's client uses: the connection established, a subscription to a channel
    /// ("pusher:subscribe", answered "pusher_internal:subscription_succeeded"), "pusher:unsubscribe", and a client event
    /// ("client-...") on a subscribed channel, which goes to the channel's other subscribers.
    /// </summary>
    public static class Chat
    {
        private sealed class Channels
        {
            public readonly Dictionary<string, List<TChannelMessage>> Messages = new Dictionary<string, List<TChannelMessage>>();
            public readonly Dictionary<string, HashSet<WebSocket>> Subscribers = new Dictionary<string, HashSet<WebSocket>>();
        }

        private static readonly ConditionalWeakTable<Server, Channels> All = new ConditionalWeakTable<Server, Channels>();

        public static void Register(Server server)
        {
            server.Handle<RetrieveMessages>(call => new TRetrieveMessagesResponse
            {
                ChannelMessages = Messages(call.Server, call.Player, call.Get<TRetrieveMessagesRequest>().ChannelName).ToList(),
                SystemMessages = new List<TSystemMessage>()
            });
            server.Handle<SaveMessage>(call =>
            {
                var request = call.Get<TSaveMessageRequest>();
                Save(call.Server, call.Player, request.ChannelName, request.Message);
                return null;
            });
        }

        /// <summary>Saves the player's message to the channel, with the server's time.</summary>
        public static void Save(Server server, Account player, string channelName, string message)
        {
            List<TChannelMessage> messages = Messages(server, player, channelName);
            lock (messages) messages.Add(new TChannelMessage { Message = message, PlayerIdentifier = player.Owner, PlayerName = player.Name, Timestamp = server.State.Now() });
        }

        /// <summary>The messages saved to the channel, oldest first.</summary>
        public static List<TChannelMessage> Messages(Server server, Account player, string channelName)
        {
            string alliance = ChannelTypeConstants.channelTypePrefixes[TEChannelType.ALLIANCE];
            var own = Alliance.Of(player);
            string allianceId = Alliance.IsMember(own) ? own.AllianceId : null;
            if (channelName == null || channelName.StartsWith(alliance, StringComparison.Ordinal) && channelName.Substring(alliance.Length) != allianceId)
            {
                throw new ServiceError(TECustomErrorType.GENERIC_ACCESS_DENIED_TO_ALLIANCE, "not a member of " + channelName);
            }

            Channels channels = All.GetOrCreateValue(server);
            lock (channels)
            {
                if (!channels.Messages.TryGetValue(channelName, out List<TChannelMessage> messages)) channels.Messages[channelName] = messages = new List<TChannelMessage>();
                return messages;
            }
        }

        /// <summary>One connection of the channel service, until the client closes it.</summary>
        public static async Task Serve(Server server, HttpContext context)
        {
            Channels channels = All.GetOrCreateValue(server);
            using (WebSocket socket = await context.WebSockets.AcceptWebSocketAsync())
            {
                string socketId = Guid.NewGuid().ToString("N");
                Send(socket, new JObject { ["event"] = "pusher:connection_established", ["data"] = new JObject { ["socket_id"] = socketId }.ToString(Formatting.None) });
                try
                {
                    for (JObject message = await Receive(socket); message != null; message = await Receive(socket))
                    {
                        string eventName = (string)message["event"];
                        string channel = (string)message["channel"] ?? (string)(message["data"] as JObject)?["channel"];
                        if (channel == null) continue;
                        List<WebSocket> others;
                        lock (channels)
                        {
                            if (!channels.Subscribers.TryGetValue(channel, out HashSet<WebSocket> subscribers)) channels.Subscribers[channel] = subscribers = new HashSet<WebSocket>();
                            if (eventName == "pusher:subscribe") subscribers.Add(socket);
                            if (eventName == "pusher:unsubscribe") subscribers.Remove(socket);
                            others = eventName.StartsWith("client-", StringComparison.Ordinal) && subscribers.Contains(socket)
                                ? subscribers.Where(s => s != socket).ToList()
                                : new List<WebSocket>();
                        }

                        if (eventName == "pusher:subscribe") Send(socket, new JObject { ["event"] = "pusher_internal:subscription_succeeded", ["channel"] = channel, ["data"] = "{}" });
                        foreach (WebSocket other in others) Send(other, message);
                    }
                }
                catch (WebSocketException)
                {
                    // The client went away without closing.
                }
                finally
                {
                    lock (channels)
                    {
                        foreach (HashSet<WebSocket> subscribers in channels.Subscribers.Values) subscribers.Remove(socket);
                    }
                }
            }
        }

        /// <summary>Sends one message; one at a time per socket, whichever connection relays it.</summary>
        private static void Send(WebSocket socket, JObject message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            lock (socket)
            {
                if (socket.State == WebSocketState.Open) socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        /// <summary>The next message of the connection; null once it closes.</summary>
        private static async Task<JObject> Receive(WebSocket socket)
        {
            var text = new System.IO.MemoryStream();
            var buffer = new byte[4096];
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    return null;
                }

                text.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return JObject.Parse(Encoding.UTF8.GetString(text.ToArray()));
        }
    }
}
