/*
 * Loads, saves and checks files. The asynchronous calls return CustomYieldInstruction objects that
 * a coroutine can yield on until they finish. A local load reads a FileStream in 4096-byte chunks;
 * each BeginRead callback schedules the next read until EndRead returns zero. Streaming-asset
 * loads and existence checks run as coroutines started through EventProxy and fetch the path with
 * UnityWebRequest. Existence in streaming assets is decided by loading the whole file and testing
 * for a non-empty result. LoadedFile and Exists are meaningful only once keepWaiting turns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Util;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace Branevia.Pepe.Common.FileInputOutput
{
    public static class FileIO
    {
        /// <summary>
        /// Goes through a full web-request load, so a file that exists but is empty is reported as
        /// absent.
        /// </summary>
        public static FileExistsOperation FileExistsInStreamingAssets(string filepath) =>
            FileExistsInAndroidStreamingAssets(filepath);

        /// <summary>
        /// The stream is opened synchronously before returning, so an open failure is thrown from
        /// this call and not reported through the returned operation.
        /// </summary>
        public static FileLoadOperation Load(string filepath)
        {
            var fileStream = new FileStream(
                filepath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read,
                NormalLoad.BufferSize);  //This is the bufferSize

            var normalLoad = new NormalLoad(fileStream);
            // Starts the first chunk read; each completion re-enters OnBytesRead, which chains the
            // next read on the same buffer.
            normalLoad.Stream.BeginRead(normalLoad.Buffer, 0, NormalLoad.BufferSize, OnBytesRead, normalLoad);

            return normalLoad;
        }

        /// <summary>
        /// Handles one completed chunk and either queues the next read or finishes the load.
        /// </summary>
        private static void OnBytesRead(IAsyncResult asyncResult)
        {
            var normalLoad = (NormalLoad) asyncResult.AsyncState;

            var bytesRead = normalLoad.Stream.EndRead(asyncResult);
            if (bytesRead > 0) // if more data to read
            {
                // Only the first bytesRead bytes of the shared buffer belong to this chunk; the
                // rest may be left over from an earlier read. For example, a 5000-byte file yields
                // reads of 4096, then 904, then 0.
                var readBytes = new ArraySection<byte>(normalLoad.Buffer, 0, bytesRead);
                normalLoad.LoadedBytes.AddRange(readBytes);

                // The buffer can be reused because this chunk was already copied into LoadedBytes.
                normalLoad.Stream.BeginRead(normalLoad.Buffer, 0, NormalLoad.BufferSize,
                    OnBytesRead, normalLoad);
            }
            else // finish read
            {
                // A zero-length read marks end of stream.
                normalLoad.FinishLoading();
            }
        }

        public static FileLoadOperation LoadFromStreamingAssets(string filepath)
        {
            return LoadFromAndroidStreamingAssets(filepath);
        }

        public static void Save(string filepath, byte[] bytes)
        {
            // Runs synchronously, unlike Load, and replaces any existing file.
            File.WriteAllBytes(filepath, bytes);
        }

        private static FileExistsOperation FileExists(string filepath)
        {
            // Finished before it is returned, so a coroutine yielding on it continues immediately.
            var existsOperation = new StreamingFileExistsOperation();
            existsOperation.Finish(File.Exists(filepath));
            return existsOperation;
        }

        private static FileExistsOperation FileExistsInAndroidStreamingAssets(string filepath)
        {
            var existsOperation = new StreamingFileExistsOperation();
            // The returned operation stays pending until the coroutine calls Finish.
            EventProxy.StartCoroutine(FileExistsInAndroidStreamingAssetsCR(existsOperation, filepath));
            return existsOperation;
        }

        private static IEnumerator
            FileExistsInAndroidStreamingAssetsCR(StreamingFileExistsOperation existsOperation, string filepath)
        {
            var loadOperation = LoadFromAndroidStreamingAssets(filepath);
            // Resumes only when the load has finished, whether it succeeded or not.
            yield return loadOperation;
            
            // A null LoadedFile covers a request that produced no data.
            existsOperation.Finish(loadOperation.LoadedFile != null && loadOperation.LoadedFile.Length > 0);
        }

        private static FileLoadOperation LoadFromAndroidStreamingAssets(string filepath)
        {
            var loadOperation = new AndroidStreamingAssetsLoad();
            EventProxy.StartCoroutine(LoadFromAndroidStreamingAssetsCR(loadOperation, filepath));
            return loadOperation;
        }

        private static IEnumerator LoadFromAndroidStreamingAssetsCR(AndroidStreamingAssetsLoad loadOperation, string filepath)
        {
            using (var webRequest = UnityWebRequest.Get(filepath))
            {
                yield return webRequest.SendWebRequest();
                // No error status is checked here; a failed request reaches the caller only
                // through whatever data the handler holds.
                loadOperation.FinishLoading(webRequest.downloadHandler.data);
            }
        }

        /// <summary>
        /// The Conditional attribute drops calls to this method unless ENABLE_DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("ENABLE_DEBUG")]
        private static void DebugLogWebRequestResult(UnityWebRequest webRequest, string filepath)
        {
            Debug.LogFormat(DebugLogHelper.FormatWithColor(
                "[FileIO.LoadFromAndroidStreamingAssetsCR()] Finished! filepath = {0} | webRequest.downloadHandler.data.LongLength = {1} | webRequest.isError/webRequest.isNetworkError = {2} | webRequest.error = {3}", Color.yellow
            ), filepath, webRequest.downloadHandler.data.LongLength, webRequest.isNetworkError, webRequest.error);
        }

        private class StreamingFileExistsOperation : FileExistsOperation
        {
            private bool _isDone;

            public override bool keepWaiting => !_isDone;

            /// <summary>
            /// Exists is set before the done flag, so anyone who sees the operation finished also
            /// sees the result.
            /// </summary>
            public void Finish(bool exists)
            {
                Exists = exists;
                _isDone = true;
            }
        }

        /// <summary>
        /// Holds the state shared across the chained BeginRead callbacks: the stream, the reusable
        /// chunk buffer and the accumulated bytes.
        /// </summary>
        private class NormalLoad : FileLoadOperation
        {
            public const int BufferSize = 4096;
            public readonly byte[] Buffer = new byte[BufferSize];
            public readonly List<byte> LoadedBytes = new List<byte>(BufferSize);
            public readonly Stream Stream;

            private bool _isDone;

            public NormalLoad(Stream stream)
            {
                Stream = stream;
            }

            public override bool keepWaiting => !_isDone;

            /// <summary>
            /// Copies the accumulated bytes into LoadedFile, empties the list and disposes the
            /// stream. It sets the done flag last so a waiter never sees partial data.
            /// </summary>
            public void FinishLoading()
            {
                LoadedFile = new byte[LoadedBytes.Count];
                LoadedBytes.CopyTo(LoadedFile);
                LoadedBytes.Clear();
                Stream.Dispose();
                _isDone = true;
            }
        }

        private class AndroidStreamingAssetsLoad : FileLoadOperation
        {
            private bool _isDone;

            public override bool keepWaiting => !_isDone;

            /// <summary>
            /// Copies into a fresh array so the result does not depend on the request, which is
            /// disposed afterwards; null input leaves LoadedFile unset.
            /// </summary>
            public void FinishLoading(byte[] loadedBytes)
            {
                if (loadedBytes != null)
                {
                    LoadedFile = new byte[loadedBytes.Length];
                    Array.Copy(loadedBytes, LoadedFile, loadedBytes.Length);
                }
                _isDone = true;
            }
        }
    }
}
