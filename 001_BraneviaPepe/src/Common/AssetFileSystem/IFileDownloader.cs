/*
 * Starts a download by URI, optionally with a CRC32 value, either into a callback that gets a byte
 * array or as an IFileDownloadOperation to poll or yield on.
 */
using System;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public interface IFileDownloader<out T>
    {
        void Download(string uri, Action<byte[]> callback);
        void Download(string uri, uint crc32, Action<byte[]> callback);

        IFileDownloadOperation<T> Download(string uri);
        IFileDownloadOperation<T> Download(string uri, uint crc32);
    }
}
