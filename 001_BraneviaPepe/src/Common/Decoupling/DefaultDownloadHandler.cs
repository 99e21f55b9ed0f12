/*
 * Wraps a Unity DownloadHandler behind IDownloadHandler and exposes only its downloaded bytes.
 */
using UnityEngine.Networking;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultDownloadHandler : IDownloadHandler
    {
        private readonly DownloadHandler _downloadHandler;

        public DefaultDownloadHandler(DownloadHandler downloadHandler)
        {
            _downloadHandler = downloadHandler;
        }

        /// <summary>
        /// Reads through to the handler on each access; nothing is cached here.
        /// </summary>
        public byte[] data => _downloadHandler.data;
    }
}
