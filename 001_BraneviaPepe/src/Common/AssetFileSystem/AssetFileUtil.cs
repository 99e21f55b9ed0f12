/*
 * Computes a CRC32 checksum over a whole file's bytes using one shared static CRC32 instance.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public static class AssetFileUtil
    {
        private static readonly CRC32 _crc32 = new CRC32();
        
        public static uint GetHashFromFile(byte[] file)
        {
            return _crc32.ComputeChecksum(file);
        }
    }
}
