using System;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    /// <summary>
    /// Serialized as raw JSON, so these public fields and the parameterless constructor must keep
    /// their names and shape.
    /// </summary>
    [Serializable]
    public class AssetFileSystemEntry
    {
        #region Raw JSON data

        public string BundleName;
        public uint IntegrityCheck;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetFileSystemEntry"/> class.
        /// </summary>
        /// <param name="bundleName">Bundle name.</param>
        /// <param name="integrityCheck">Integrity check.</param>
        public AssetFileSystemEntry(string bundleName, uint integrityCheck)
        {
            BundleName = bundleName;
            IntegrityCheck = integrityCheck;
        }

        public AssetFileSystemEntry()
        {
        }

        /// <summary>
        /// Generates a hash from the loadpaths so they can be used as keys in any collection type.
        /// </summary>
        /// <returns>A <see cref="T:System.Int32"/> containing a hash.</returns>
        public override int GetHashCode()
        {
            // Only the name feeds the hash, lowercased to agree with the case-insensitive name
            // comparison in ==. Entries that differ only in IntegrityCheck share a hash but are
            // not equal.
            return BundleName.ToLower().GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            // Non-entries and null always compare unequal here.
            if (!(obj is AssetFileSystemEntry))
                return false;

            return this == (AssetFileSystemEntry)obj;
        }

        /// <summary>
        /// Determines if two entry caches are equal. Used by dictionaries to know if one entry already exists. 
        /// </summary>
        /// <param name="a">First value.</param>
        /// <param name="b">Second value.</param>
        /// <returns><c>true</c> if the loadpaths and integrity checks are equal.</returns>
        public static bool operator ==(AssetFileSystemEntry a, AssetFileSystemEntry b)
        {
            // Equal only when the names match ignoring case and the hashes match exactly, so a
            // changed server hash makes an otherwise identical entry distinct.
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return string.Equals(a.BundleName, b.BundleName, StringComparison.OrdinalIgnoreCase) && a.IntegrityCheck == b.IntegrityCheck;
        }

        public static bool operator !=(AssetFileSystemEntry a, AssetFileSystemEntry b)
        {
            return !(a == b);
        }

        /// <summary>
        /// String representation of this item
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}|{1}", BundleName, IntegrityCheck);
        }
    }
}
