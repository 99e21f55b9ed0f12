/*
 * Live-ops event exposing gacha tags taken from the record's new-wheel tags. ReadOnlyCollection
 * wraps the source list rather than copying it, so later changes to that list show through.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;

using System.Collections.ObjectModel;

using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents
{
    public class GIGachaEvent : GILiveOpsEvent
    {
        public readonly ReadOnlyCollection<string> GachaTags;
        
        public GIGachaEvent(TNewWheelsLiveOpsEvent obj):base(obj.Merchandising, obj.Priority, obj.Duration, obj.Id, obj.Name)
        {
            GachaTags = new ReadOnlyCollection<string>(obj.NewWheelsTags);
        }
    }
}
