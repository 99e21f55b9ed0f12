/*
 * Packs the files found under a directory and its subdirectories into one gzip stream, and unpacks
 * them again. The uncompressed stream is a sequence of entries; each is a 4-byte name length in
 * chars, the name as 2-byte chars, a 4-byte file length, and then the file bytes, with integers in
 * the machine's byte order. CompressDirectory writes one entry per file, using its path relative
 * to the directory. DecompressToDirectory reads entries until the stream ends cleanly at an entry
 * boundary, and throws on entries that are cut short or whose path resolves outside the target
 * directory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Branevia.Pepe.Common.FileCompression
{
    public class GZipFileCompressor : IFileCompressor
    {
        /// <summary>
        /// fileName is relative to directoryName and is stored as given, with the platform's
        /// separators, e.g. "sub\a.txt".
        /// </summary>
        private void CompressFile(string directoryName, string fileName, GZipStream zipStream)
        {
            var nameChars = fileName.ToCharArray();
            zipStream.Write(BitConverter.GetBytes(nameChars.Length), 0, 4);

            foreach (var c in nameChars)
            {
                zipStream.Write(BitConverter.GetBytes(c), 0, 2);
            }

            var fileBytes = File.ReadAllBytes(Path.Combine(directoryName, fileName));
            zipStream.Write(BitConverter.GetBytes(fileBytes.Length), 0, 4);
            zipStream.Write(fileBytes, 0, fileBytes.Length);
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked for, so this loops until count bytes are
        /// read or the stream ends; callers compare the result against count to detect truncation.
        /// </summary>
        private static int ReadFully(Stream stream, byte[] buffer, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(buffer, total, count - total);
                if (read <= 0)
                    break;
                total += read;
            }
            return total;
        }

        private static bool IsInsideDirectory(string directoryName, string filePath)
        {
            // A trailing separator is added so that base /out does not accept /outside/file, which
            // shares the text prefix but not the directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directoryName) ? "." : directoryName);
            char last = basePath[basePath.Length - 1];
            if (last != Path.DirectorySeparatorChar && last != Path.AltDirectorySeparatorChar)
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        private bool DecompressFile(string directoryName, GZipStream zipStream)
        {
            byte[] buffer = new byte[4];
            int bytesRead = ReadFully(zipStream, buffer, 4);

            // Fewer than 4 bytes at the start of an entry means the archive has ended, which stops
            // the loop in DecompressToDirectory; a short read later inside the entry throws
            // instead.
            if (bytesRead < 4)
            {
                return false;
            }

            int fileNameLength = BitConverter.ToInt32(buffer, 0);
            buffer = new byte[2];
            var builder = new StringBuilder();

            for (int i = 0; i < fileNameLength; ++i)
            {
                if (ReadFully(zipStream, buffer, 2) < 2)
                    throw new InvalidDataException("Unexpected end of archive inside an entry.");
                char c = BitConverter.ToChar(buffer, 0);
                builder.Append(c);
            }

            var fileName = builder.ToString();

            buffer = new byte[4];
            if (ReadFully(zipStream, buffer, 4) < 4)
                throw new InvalidDataException("Unexpected end of archive inside an entry.");
            int fileLength = BitConverter.ToInt32(buffer, 0);
            buffer = new byte[fileLength];
            if (ReadFully(zipStream, buffer, buffer.Length) < buffer.Length)
                throw new InvalidDataException("Unexpected end of archive inside an entry.");

            string filePath = Path.Combine(directoryName, fileName);
            if (!IsInsideDirectory(directoryName, filePath))
            {
                throw new InvalidDataException("Entry '" + fileName + "' lies outside the target directory.");
            }

            // Parent folders of nested entries are created before the file is written.
            string directory = Path.GetDirectoryName(filePath);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var decompressedFileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                decompressedFileStream.Write(buffer, 0, fileLength);
            }

            return true;
        }

        public void CompressDirectory(string directoryPath, string compressedFilePath)
        {
            string[] filenames = Directory.GetFiles(directoryPath, "*.*", SearchOption.AllDirectories);

            // Length of the directory prefix plus its separator: for "C:\data" (7 chars) the
            // relative part starts at index 8, so "C:\data\x\f.txt" yields "x\f.txt".
            int directoryPathLen = directoryPath[directoryPath.Length - 1] == Path.DirectorySeparatorChar ? directoryPath.Length : directoryPath.Length + 1;

            using (var compressedFileStream = new FileStream(compressedFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var zipStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                {
                    foreach (var filename in filenames)
                    {
                        string shortName = filename.Substring(directoryPathLen);
                        CompressFile(directoryPath, shortName, zipStream);
                    }
                }
            }
        }

        public void DecompressToDirectory(string compressedFilePath, string directoryPath)
        {
            using (var originalFileStream = new FileStream(compressedFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                DecompressToDirectory(originalFileStream, directoryPath);
            }
        }

        public void DecompressToDirectory(Stream compressedFile, string directoryPath)
        {
            // leaveOpen is true, so the caller's stream stays open after decompression; the path
            // overload disposes its own file stream.
            using (var zipStream = new GZipStream(compressedFile, CompressionMode.Decompress, true))
            {
                while (DecompressFile(directoryPath, zipStream)) ;
            }
        }
    }
}
