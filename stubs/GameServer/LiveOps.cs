// Stand-in for the game's server: the live-ops events of the game items, evaluated for the player.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pepe.Client.Services.Service.LiveOps;
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;
using Pepe.Client.Services.Transport.Model;

namespace GameServer
{
    /// <summary>
    /// EvaluateLiveOpsEvents: each live-ops event of the game items (the kinds that last a Duration, or run from a
    /// StartDate to an EndDate) is the player's from its first evaluation on: it starts then, or at its StartDate,
    /// and ends once its time is over (never, with no duration). The player's events, with their state now, go back as the changed models;
    /// so do the alliance crate events that a member gets (<see cref="Alliance.CrateEvents"/>).
    /// </summary>
    public static class LiveOps
    {
        public static void Register(Server server)
        {
            server.Handle<EvaluateLiveOpsEvents>(call =>
            {
                long now = call.Server.State.Now();
                var events = (List<TPlayerLiveOpsEvent>)Models.List(call.Player.Models, typeof(TPlayerLiveOpsEvent), true);
                foreach (PropertyInfo kind in typeof(TListModelsResponse).GetProperties().Where(p => p.Name.EndsWith("LiveOpsEventListResponse")))
                {
                    object list = kind.GetValue(call.Server.Content.GameItems);
                    PropertyInfo items = list == null ? null : list.GetType().GetProperties().FirstOrDefault(p => typeof(IList).IsAssignableFrom(p.PropertyType));
                    foreach (object item in items == null ? new object[0] : ((IList)items.GetValue(list)).Cast<object>())
                    {
                        bool lasts = item.GetType().GetProperty("Duration") != null;
                        if (!lasts && item.GetType().GetProperty("EndDate") == null) continue;
                        string id = Models.Id(item);
                        TPlayerLiveOpsEvent playerEvent = events.Find(e => e.LiveopsEventId == id);
                        if (playerEvent == null)
                        {
                            long start = lasts ? now : Models.Get<long>(item, "StartDate");
                            long duration = Models.Get<long>(item, "Duration");
                            playerEvent = new TPlayerLiveOpsEvent
                            {
                                Id = "ple_" + id, LiveopsEventId = id, StartDate = start, StartedDate = now,
                                EndDate = !lasts ? Models.Get<long>(item, "EndDate") : duration > 0 ? start + duration : 0
                            };
                            events.Add(playerEvent);
                        }

                        playerEvent.State = now < playerEvent.StartDate ? TELiveOpsEventState.PREVIEW
                            : playerEvent.EndDate == 0 || now < playerEvent.EndDate ? TELiveOpsEventState.STARTED : TELiveOpsEventState.END;
                        call.Changed(playerEvent);
                    }
                }

                Alliance.CrateEvents(call);
                return null;
            });
        }
    }
}
