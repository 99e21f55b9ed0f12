/*
 * Holds bundle entries waiting to be downloaded in order, using a linked list for the order and a
 * set of local paths for fast membership checks. Adding an entry grows the running totals, and
 * taking the next entry moves its size into the downloaded total, so progress can be read as
 * CurrentDownloadedSize against TotalDownloadSize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetBundleQueue
    {
        public AssetBundleQueue()
        {
            _content = new LinkedList<BundleEntry>();
            _entries = new HashSet<string>();
        }

        /// <summary>
        /// When top is true the entry goes to the front, so it is taken next. BundleType ends up as
        /// the status of the most recently added entry.
        /// </summary>
        public void AddToQueue(BundleEntry bundleEntry, bool top = false)
        {
            if(top) {
                _content.AddFirst(bundleEntry);
            } else {
                _content.AddLast(bundleEntry);
            }
            _entries.Add(bundleEntry.LocalPath);
            TotalDownloadSize += bundleEntry.Size;
            BundleType = bundleEntry.Status;
            InitialCount++;
        }

        /// <summary>
        /// Membership is decided by LocalPath, but the list removal matches the entry itself, so
        /// the argument must equal the queued object. Totals and counts are not changed.
        /// </summary>
        public bool RemoveFromQueue(BundleEntry bundleEntry)
        {
            if(_entries.Contains(bundleEntry.LocalPath))
            {
                _content.Remove(bundleEntry);
                _entries.Remove(bundleEntry.LocalPath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when empty. Otherwise it pops the front entry and counts its size as
        /// downloaded as soon as the entry is handed out, not when its download finishes.
        /// </summary>
        public BundleEntry GetNextBundleEntry()
        {
            if(Count <= 0) {
                return null;
            }

            var bundleEntry = _content.First.Value;
            _content.RemoveFirst();
            _entries.Remove(bundleEntry.LocalPath);
            CurrentDownloadedSize += bundleEntry.Size;
            DownloadedCount++;
            IsDone = false;

            return bundleEntry;
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }

        /// <summary>
        /// InitialCount, DownloadedCount and BundleType keep their values here.
        /// </summary>
        public void Reset()
        {
            _content.Clear();
            _entries.Clear();
            TotalDownloadSize = 0;
            CurrentDownloadedSize = 0;
            IsDone = false;
        }

        public BundleEntry.Statuses BundleType { get; private set; }
        public long TotalDownloadSize { get; private set; }
        public long CurrentDownloadedSize { get; private set; }
        public int Count { get { return _content.Count; } }
        public int InitialCount { get; private set; }
        public int DownloadedCount { get; private set; }
        public bool IsDone;

        public float StartTime;
        public float EndTime;

        private readonly LinkedList<BundleEntry> _content;
        private readonly HashSet<string> _entries;
    }
}
