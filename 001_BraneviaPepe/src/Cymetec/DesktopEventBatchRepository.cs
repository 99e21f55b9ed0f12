using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// Keeps each serialized batch in a file of its own under the persistent data path, so
    /// unsent batches survive a restart and are posted again.
    /// </summary>
    public class DesktopEventBatchRepository : IEventBatchRepository
    {
        private const string BatchExtension = ".batch";
        private readonly string _folder;
        private readonly object _lock = new object();

        public DesktopEventBatchRepository()
        {
            // Read on the main thread: the batches are persisted from background work.
            _folder = Path.Combine(Application.persistentDataPath, "CymetecAnalyticsBatches");
        }

        public Action OnPersisted { get; set; }

        public Action OnDeleted { get; set; }

        public IEnumerable<string> PersistedBatches
        {
            get
            {
                lock (_lock)
                {
                    if (!Directory.Exists(_folder))
                    {
                        return new List<string>();
                    }
                    return Directory.GetFiles(_folder, "*" + BatchExtension)
                        .Select(Path.GetFileNameWithoutExtension).ToList();
                }
            }
        }

        public string Persist(EventBatch batch)
        {
            string id = Guid.NewGuid().ToString("N");
            byte[] data = batch.Serialize();
            lock (_lock)
            {
                Directory.CreateDirectory(_folder);
                File.WriteAllBytes(PathOf(id), data);
            }
            if (OnPersisted != null)
            {
                OnPersisted();
            }
            return id;
        }

        /// <summary>The batch's bytes, or null when it is missing or unreadable.</summary>
        public byte[] Get(string id)
        {
            lock (_lock)
            {
                try
                {
                    return File.ReadAllBytes(PathOf(id));
                }
                catch (IOException)
                {
                    return null;
                }
            }
        }

        public void Delete(string id)
        {
            lock (_lock)
            {
                File.Delete(PathOf(id));
            }
            if (OnDeleted != null)
            {
                OnDeleted();
            }
        }

        private string PathOf(string id)
        {
            return Path.Combine(_folder, id + BatchExtension);
        }
    }
}
