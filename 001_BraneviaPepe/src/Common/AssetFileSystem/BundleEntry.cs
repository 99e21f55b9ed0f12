/*
 * Describes one bundle: its local path, kind, download status, priority, size in bytes, CRC32
 * check value, a blocker flag and a start and end time. The label-list constructor turns free-form
 * labels into the three enums by matching each label to an enum member name, with a default for
 * each enum when nothing matches. [System.Serializable] lets Unity serialize its public fields.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Pepe.Client.Services.Transport.Bundle.V1.TestContent;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    [System.Serializable]
    public class BundleEntry
    {
        public enum Statuses
        {
            DoNotDownload,
            OptionalContent,
            MandatoryContent,
            InitialContent
        }

        public enum Priorities
        {
            VeryLow,
            Low,
            Medium,
            High,
            VeryHigh
        }

        public enum Types
        {
            StandardBundle,
            MainBundle,
        }

        public string LocalPath;
        public Types Type;
        public Statuses Status;
        public Priorities Priority;
        public int Size; // in bytes
        public uint IntegrityCheck;
        public bool ContainsBlocker;
        public float StartTime;
        public float EndTime;

        public BundleEntry()
        {

        }
            
        public BundleEntry(string localPath, List<string> labels, long size, uint integrityCheck)
        {
            LocalPath = localPath;
            Type = GetEnumFlag(labels, Types.StandardBundle);
            // A MainBundle is always InitialContent, whatever status label is present.
            Status = Type == Types.MainBundle ? Statuses.InitialContent : GetEnumFlag(labels, Statuses.MandatoryContent);
            Priority = GetEnumFlag(labels, Priorities.Medium);
            // The long size is narrowed with an unchecked cast, so only sizes up to int.MaxValue
            // are kept unchanged.
            Size = (int)size;
            IntegrityCheck = integrityCheck;
        }

        /// <summary>
        /// An entry of the server's bundle list; its integrity check is the CRC32 in decimal.
        /// </summary>
        public BundleEntry(TBundleData data)
            : this(data.LocalPath, data.Flags, data.Size, uint.Parse(data.IntegrityCheck))
        {
        }

        private static T GetEnumFlag<T>(IEnumerable<string> list, T defaultValue)
        {
            // Intersect keeps the order of the labels, so the first label that names a member
            // wins, and matching is case-sensitive; for example, labels "High" and
            // "OptionalContent" give Priority High, Status OptionalContent and the default Type
            // StandardBundle.
            string typeString = list.Intersect(Enum.GetNames(typeof(T))).FirstOrDefault();
            return typeString != null ? (T) Enum.Parse(typeof(T), typeString) : defaultValue;
        }
    }
}
