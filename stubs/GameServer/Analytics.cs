// Stand-in for the maker's analytics server, served by the game server stand-in: a device registers and gets its token, event batches are taken (their collapsed repeats read back whole) and kept; and the game server's RegisterTitanDeviceToken.
using System;
using System.Collections.Generic;
using Cymetec;
using Cymetec.Platform.MessagePack;
using Pepe.Client.Services.Service.Analytics;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Titan;

namespace GameServer
{
    /// <summary>
    /// The maker's analytics (Cymetec.AnalyticsService) posts MessagePack to "https://" + key + path: the start makes
    /// the key this server's host and port, and the paths these (see Start.GameStart.UseServer).
    /// </summary>
    public static class Analytics
    {
        public const string RegistrarPath = "analytics/register";
        public const string EventsPath = "analytics/events";

        public static void Register(Server server)
        {
            State state = server.State;

            // A device registers with its install's properties and gets its token: the one it got before, for the same install.
            server.HandlePost(RegistrarPath, body =>
            {
                object install;
                var properties = MsgPackSerializer.Deserialize<Dictionary<string, object>>(body);
                if (!properties.TryGetValue("sys.client_generated_id", out install) || !(install is string)) throw new ServiceError(400, "no sys.client_generated_id");
                string token;
                if (!state.AnalyticsDevices.TryGetValue((string)install, out token)) state.AnalyticsDevices[(string)install] = token = Guid.NewGuid().ToString("N");
                return MsgPackSerializer.SerializeObject(new RegisterResponse { Success = true, DeviceToken = token });
            });

            // A batch of a registered device's events is kept; one of a token this server never gave is refused.
            server.HandlePost(EventsPath, body =>
            {
                var batch = MsgPackSerializer.Deserialize<EventBatch>(body);
                if (!state.AnalyticsDevices.ContainsValue(batch.DeviceToken)) throw new ServiceError(401, "unknown device token");
                // A repeat of an earlier event of the batch comes collapsed (EventBatch.RemoveDuplicates): no name, the
                // earlier one's index (DupeIndex) and only what differs from it; it is read back whole.
                foreach (Event repeat in batch.Events.FindAll(e => e.DupeIndex >= 0))
                {
                    Event earlier = batch.Events[repeat.DupeIndex];
                    var parameters = new Dictionary<string, object>(earlier.Parameters);
                    foreach (var parameter in repeat.Parameters) parameters[parameter.Key] = parameter.Value;
                    repeat.Name = earlier.Name;
                    repeat.Parameters = parameters;
                }
                state.AnalyticsBatches.Add(batch);
                return MsgPackSerializer.SerializeObject(new Response { Success = true });
            });

            // The game tells its own server the analytics token of the player's device.
            server.Handle<RegisterTitanDeviceToken>(call =>
            {
                call.Player.TitanDeviceToken = call.Get<TRegisterTitanTokenRequest>().DeviceToken;
                return null;
            });
        }
    }
}
