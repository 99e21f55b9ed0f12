/*
 * Runs one download at a time, because every Download overload first calls Cancel, which stops the
 * previous coroutine and disposes the previous operation. The callback forms run the download
 * inside an EventProxy coroutine and pass the bytes to the callback, or null after the retries
 * fail. The other forms return the running operation for the caller to poll and dispose.
 */
using Branevia.Pepe.Common;
using Branevia.Util;
using System;
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetDownloader : IFileDownloader<byte[]>
    {
        public class EmptyBehaviour : MonoBehaviour { }

        #region Private Properties

        private Coroutine _downloadCR;
        /// <summary>
        /// Not thread safe
        /// </summary>
        private IFileDownloadOperation<byte[]> _currentOperation;
        
        #endregion Private Properties

        #region Constructors

        public AssetDownloader()
        {
        }

        #endregion Constructors

        #region Public Methods

        public void Download(string uri, Action<byte[]> callback)
        {
            Download(uri, 0, callback);
        }

        public void Download(string uri, uint crc32, Action<byte[]> callback)
        {
            Cancel();
            _downloadCR = EventProxy.StartCoroutine(DownloadCoroutine(uri, crc32, callback));
        }

        public IFileDownloadOperation<byte[]> Download(string uri)
        {
            return Download(uri, 0);
        }

        public IFileDownloadOperation<byte[]> Download(string uri, uint crc32)
        {
            Cancel();
            _currentOperation = new AssetDownloadOperation(uri, crc32);
            return _currentOperation;
        }

        /// <summary>
        /// Yielding the operation lets Unity call its MoveNext, so retries and CRC checks apply on
        /// this path; the using block disposes the request after the callback returns.
        /// </summary>
        private IEnumerator DownloadCoroutine(string uri, uint crc32, Action<byte[]> callback)
        {
            using (var download = new AssetDownloadOperation(uri, crc32))
            {
                _currentOperation = download;
                yield return download;
                // Clears the field only if a later Download has not already replaced it.
                if (_currentOperation == download)
                    _currentOperation = null;

                if (callback != null)
                    callback(download.DownloadedFile);
            }
        }

        public void Cancel()
        {
            if(_downloadCR != null)
            {
                EventProxy.StopCoroutine(_downloadCR);
                _downloadCR = null;
            }

            if(_currentOperation != null)
            {
                _currentOperation.Dispose();
                _currentOperation = null;
            }
        }
        #endregion Public Methods
    }
}
