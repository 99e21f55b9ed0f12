using UnityEngine;

namespace Cymetec
{
    public static class AnalyticsConstants
    {
        /// <summary>
        /// 100 * 1024 = 102,400 bytes is the cap for one batch.
        /// </summary>
        public const int MaxBatchSize = 100 * 1024; // 100kb
        public const int MaxRetries = 5; // Max attempts to send a batch
    }
}
