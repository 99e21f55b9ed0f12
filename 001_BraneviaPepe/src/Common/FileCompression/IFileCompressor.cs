/*
 * Compresses a whole directory into one file, and decompresses into a directory from either a file
 * path or a Stream.
 */
using System.IO;

namespace Branevia.Pepe.Common.FileCompression
{
    public interface IFileCompressor
    {
        void CompressDirectory(string directoryPath, string compressedFilePath);
        void DecompressToDirectory(string compressedFilePath, string directoryPath);
        void DecompressToDirectory(Stream compressedFile, string directoryPath);
    }
}
