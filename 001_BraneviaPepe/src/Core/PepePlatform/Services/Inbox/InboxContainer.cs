/*
 * Holds inbox items together with the sync time of that snapshot. Both constructors copy the given
 * sequence into a new list, so the source collection can change or be reused afterwards, but the
 * InboxItem objects are shared.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
    public class InboxContainer
    {
        public long SyncTime { get; private set; }
        public List<InboxItem> Items { get; private set; }
        
        public InboxContainer(long containerSyncTime, IEnumerable<InboxItem> items)
        {
            Items = new List<InboxItem>(items);
            SyncTime = containerSyncTime;
        }

        public InboxContainer(InboxContainer reference) : this(reference.SyncTime, reference.Items)
        {
            
        }

        /// <summary>
        /// Keeps the same Items list instance and refills it, so holders of Items see the new
        /// contents.
        /// </summary>
        public void CopyFrom(InboxContainer reference)
        {
            SyncTime = reference.SyncTime;
            Items.Clear();
            Items.AddRange(reference.Items);
        }
    }
}
