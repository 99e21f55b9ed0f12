/*
 * Stores event batches under string ids returned by Persist; Get reads a batch back as bytes, and
 * callbacks cover persist and delete.
 */
using System;
using System.Collections.Generic;

namespace Cymetec
{
    public interface IEventBatchRepository
    {
        String Persist(EventBatch batch);
        void Delete(String id);
        IEnumerable<String> PersistedBatches { get; }
        byte[] Get(String id);
        Action OnPersisted { get; set; }
        Action OnDeleted { get; set; }
    }
}
