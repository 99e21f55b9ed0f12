using ICSharpCode.SharpZipLib.Checksum;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    /// <summary>
    /// The CRC-32 checksum of bundle files, computed by SharpZipLib.
    /// </summary>
    public class CRC32
    {
        public uint ComputeChecksum(byte[] bytes)
        {
            Crc32 crc = new Crc32();
            crc.Update(bytes);
            return (uint)crc.Value;
        }
    }
}
