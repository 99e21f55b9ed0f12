/*
 * Crate injection event whose duration is derived as end date minus start date; for example, start
 * 1000 and end 4600 give 3600, in the record's own unit.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;

using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents
{
    public class GICrateInjectionEvent : GILiveOpsEvent
    {
        public GICrateInjectionEvent(TCrateInjectionLiveOpsEvent obj) :base(
            obj.Merchandising, obj.Priority, obj.EndDate - obj.StartDate, obj.Id, obj.Name)
        {
            
        }
    }
}
