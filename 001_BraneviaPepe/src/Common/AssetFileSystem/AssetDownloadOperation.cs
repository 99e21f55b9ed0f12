/*
 * Wraps a UnityWebRequest GET as a download that a coroutine can drive, retrying on a network
 * error or a CRC-32 mismatch. The request starts in the constructor. Each MoveNext checks the
 * finished request and, on failure, disposes it and sends a new one, up to three requests in
 * total. After the last failure the request is null, so MoveNext returns false and DownloadedFile
 * is null.
 */
using Branevia.Pepe.Common;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetDownloadOperation : IFileDownloadOperation<byte[]>, IEnumerator, IDisposable
    {
        #region Private Properties

        private UnityWebRequest _currentRequest;

        private readonly uint _crc32;

        private const int _maxTries = 3;
        /// <summary>
        /// Counts the requests sent, including the one from the constructor; CreateRequest sends
        /// nothing once this passes _maxTries.
        /// </summary>
        private int _currentTries = 0;

        #endregion Private Properties

        #region Public Properties

        public string Uri { get; private set; }

        #endregion Public Properties

        #region Constructors

        public AssetDownloadOperation(string uri, uint crc32)
        {
            Uri = uri;
            _crc32 = crc32;
            CreateRequest();
        }

        #endregion Constructors

        #region IEnumerator

        public void Reset()
        {
        }

        public object Current
        {
            get { return _currentRequest; }
        }

        /// <summary>
        /// Retries and the CRC check happen only here, so a caller that polls IsDone and IsError
        /// without iterating sees only the first request's result.
        /// </summary>
        public bool MoveNext()
        {
            if (_currentRequest == null)
                return false;

            if(!_currentRequest.isDone)
                return true;

            if (_currentRequest.isError || !CheckCrc32(_crc32, _currentRequest.downloadHandler.data))
            {
                CreateRequest();
            }

            // True only while a new retry request is still running; a finished request that passed
            // the checks ends the iteration.
            return _currentRequest != null && !_currentRequest.isDone;
        }

        #endregion

        #region Public Methods

        public float Progress
        {
            get { return _currentRequest == null ? 0 : _currentRequest.downloadProgress; }
        }

        public byte[] DownloadedFile
        {
            get { return _currentRequest == null ? null : _currentRequest.downloadHandler.data; }
        }

        public bool IsDone
        {
            get { return _currentRequest == null ? false : _currentRequest.isDone; }
        }

        public bool IsError
        {
            get { return _currentRequest == null ? false : _currentRequest.isError; }
        }

        public void Dispose()
        {
            if (_currentRequest == null)
                return;
            _currentRequest.Abort();
            _currentRequest.Dispose();
            _currentRequest = null;

        }
        #endregion

        #region private
        private void CreateRequest()
        {
            // Disposing first aborts any earlier request, so each operation keeps at most one live
            // request.
            Dispose();
            _currentTries++;
            if (_currentTries > _maxTries)
                return;
            _currentRequest = UnityWebRequest.Get(Uri);          
            _currentRequest.Send();
        }
        private  static bool CheckCrc32(uint crc32, byte[] fileBytes)
        {
            if (crc32 == 0) //No CRC32 code to check, reutrn true
                return true;
            if (fileBytes == null)
                return false;
            return ComputeCrc32(fileBytes) == crc32;
        }
        private static uint ComputeCrc32(byte[] data)
        {
            // Reflected CRC-32 with polynomial 0xEDB88320: it starts from all ones and inverts at
            // the end, so an empty array gives ~0xFFFFFFFF, which is 0.
            uint crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }
#endregion
    }
}
