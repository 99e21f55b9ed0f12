/*
 * Decompresses gzip data held in memory into a new byte array using SharpZipLib.
 */
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultCompressionManager : ICompressionManager
    {
        public byte[] Decompress(byte[] bytes)
        {
            const int bufferSize = 4096;
            var buffer = new byte[bufferSize];

            using (var sourcePcStream = new MemoryStream(bytes))
            {
                using (var targetStream = new MemoryStream())
                {
                    using (var gzippedStream = new GZipInputStream(sourcePcStream))
                    {
                        try
                        {
                            int count;
                            // Copies in 4096-byte chunks until Read returns 0 at the end of the
                            // stream.
                            while ((count = gzippedStream.Read(buffer, 0, bufferSize)) > 0)
                            {
                                targetStream.Write(buffer, 0, count);
                            }

                            return targetStream.ToArray();
                        }
                        catch (GZipException e)
                        {
                            // Malformed gzip input surfaces as a FormatException carrying the
                            // library's message, so callers handle a standard exception type.
                            throw new System.FormatException("Invalid file: " + e.Message);
                        }
                    }
                }
            }
        }

        public byte[] Compress(byte[] bytes)
        {
            return null;
        }
    }
}
