/*
 * Base for live-ops events: holds a priority, an optional duration and merchandising elements
 * converted from transport data and keyed by their runtime type. Subclasses pass their record's
 * merchandising map, priority, duration, id and name to the constructor, and the base item gets
 * level -1 and no assets. Callers fetch a merchandising by type, test membership or list them all.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;

using Pepe.Client.Services.Transport.Data.Game.Item.Liveops.Event.Merchandising;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base
{
    public class GILiveOpsEvent : GIBaseItem
    {
        private const long NoDurationValue = -1L;

        public override GameItemType Type
        {
            get { return GameItemType.LiveOpsEvent; }
        }
        
        /// <summary>
        /// -1 marks no duration; any other value, including 0, counts as having one.
        /// </summary>
        public bool HasDuration => this.Duration != NoDurationValue;
        
        public long Duration = NoDurationValue;

        public int Priority;
        
        public Dictionary<Type, Merchandising> Merchandisings;

        public GILiveOpsEvent(Dictionary<string, TMerchandisingElement> merchandisings, int priority, long duration,
            string id, string name) : base(id, name, -1,
            null)
        {
            this.Merchandisings = new Dictionary<Type, Merchandising>();
            // Each element is converted by MerchandisingConsts and stored under its concrete type,
            // so there is at most one merchandising per type; two elements converting to the same
            // type make Add throw.
            foreach (var kvp in merchandisings)
            {
                Merchandising merchandising = MerchandisingConsts.ToMerchandising(kvp.Key, kvp.Value);
                this.Merchandisings.Add(merchandising.GetType(), merchandising);
            }
            this.Priority = priority;
            this.Duration = duration;
        }

        public override void Copy(GIModel newItem)
        {
            GILiveOpsEvent liveOpsEvent = newItem as GILiveOpsEvent;
            if (liveOpsEvent == null)
            {
                return;
            }
            
            // Clearing and re-adding keeps the same dictionary instance while taking the other
            // event's entries by reference.
            this.Merchandisings.Clear();
            
            foreach (var kvp in liveOpsEvent.Merchandisings)
            {
                this.Merchandisings.Add(kvp.Key, kvp.Value);
            }
            
            this.Priority   = liveOpsEvent.Priority;
            this.Duration   = liveOpsEvent.Duration;
            
            base.Copy(newItem);
        }

        public T GetMerchandising<T>() where T : Merchandising
        {
            // Lookup uses the exact key typeof(T), so asking for a base class of a stored
            // merchandising returns null even when a subclass instance is present.
            this.Merchandisings.TryGetValue(typeof(T), out Merchandising merchandising);

            return merchandising as T;
        }

        public bool Contains(Merchandising merchandising)
        {
            foreach (var kvp in this.Merchandisings)
            {
                if (kvp.Value == merchandising)
                {
                    return true;
                }
            }

            return false;
        }

        public List<Merchandising> GetMerchandisings()
        {
            var merchandisings = new List<Merchandising>();
            foreach (var kvp in this.Merchandisings)
            {
                merchandisings.Add(kvp.Value);
            }

            return merchandisings;
        }
    }
}
