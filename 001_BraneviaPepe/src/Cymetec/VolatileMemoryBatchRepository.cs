/*
 * Keeps serialized event batches in a dictionary keyed by generated ids, with every read and write
 * of it under a lock on that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cymetec
{
    /// <summary>
    /// Keeps serialized batches in memory only: unsent batches are lost when the app quits.
    /// </summary>
    public class VolatileMemoryBatchRepository : IEventBatchRepository
    {
        private readonly Dictionary<string, byte[]> _batches = new Dictionary<string, byte[]>();

        public Action OnPersisted { get; set; }

        public Action OnDeleted { get; set; }

        public IEnumerable<string> PersistedBatches
        {
            // Returns a copied key list taken under the lock, so callers can enumerate it while
            // other threads add or delete.
            get { lock (_batches) { return _batches.Keys.ToList(); } }
        }

        public string Persist(EventBatch batch)
        {
            // A fresh GUID in 32 hex digits without hyphens, so every call adds a new entry.
            string id = Guid.NewGuid().ToString("N");
            // Serialization runs before and outside the lock.
            byte[] data = batch.Serialize();
            lock (_batches)
            {
                _batches[id] = data;
            }
            // Callbacks run after the lock is released.
            if (OnPersisted != null)
            {
                OnPersisted();
            }
            return id;
        }

        public byte[] Get(string id)
        {
            byte[] data;
            lock (_batches)
            {
                // An unknown id gives null.
                return _batches.TryGetValue(id, out data) ? data : null;
            }
        }

        public void Delete(string id)
        {
            lock (_batches)
            {
                _batches.Remove(id);
            }
            // Raised even when the id was not stored.
            if (OnDeleted != null)
            {
                OnDeleted();
            }
        }
    }
}
