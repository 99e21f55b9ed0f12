using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Util;
using UnityEngine;
using UnityEngine.Networking;

namespace Branevia.Pepe.Common.DownloadableAsset
{
    /// <summary>
    /// Downloads assets (icons and the like) from an address, each address once: the bytes are
    /// kept, and each request gets its own converted asset through its callback.
    /// </summary>
    public class DownloadableAssetSystem
    {
        private static DownloadableAssetSystem _instance;

        public static DownloadableAssetSystem Instance
        {
            get { return _instance ?? (_instance = new DownloadableAssetSystem()); }
        }

        private readonly Dictionary<string, byte[]> _downloaded = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, List<Action<byte[]>>> _pending = new Dictionary<string, List<Action<byte[]>>>();
        private int _generation;

        /// <summary>
        /// Starts loading the asset at the address; the callback gets it once it is there. Unload
        /// the handle when the asset is no longer shown.
        /// </summary>
        public IDownloadableAsset<T> LoadAsset<T>(string url, IDownloadableAssetConversion<T> conversion, DownloadableAssetCallback<T> callback)
        {
            var handle = new Handle<T>(conversion);
            GetBytes(url, data =>
            {
                if (handle.Unloaded || data == null)
                {
                    return;
                }

                handle.Asset = conversion.Convert(data);
                if (callback != null)
                {
                    callback(handle);
                }
            });
            return handle;
        }

        /// <summary>
        /// Forgets every download, and drops the answers of those still running.
        /// </summary>
        public void Reset()
        {
            _generation++;
            _downloaded.Clear();
            _pending.Clear();
        }

        private void GetBytes(string url, Action<byte[]> onDone)
        {
            byte[] data;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            if (_downloaded.TryGetValue(url, out data))
            {
                onDone(data);
                return;
            }

            List<Action<byte[]>> waiting;
            if (_pending.TryGetValue(url, out waiting))
            {
                waiting.Add(onDone);
                return;
            }

            _pending[url] = new List<Action<byte[]>> { onDone };
            EventProxy.StartCoroutine(Download(url, _generation));
        }

        private IEnumerator Download(string url, int generation)
        {
            var request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();

            if (generation != _generation)
            {
                yield break;
            }

            byte[] data = null;
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogWarningFormat("[DownloadableAssetSystem] Could not download '{0}': {1}", url, request.error);
            }
            else
            {
                data = request.downloadHandler.data;
                _downloaded[url] = data;
            }

            List<Action<byte[]>> waiting;
            if (_pending.TryGetValue(url, out waiting))
            {
                _pending.Remove(url);
                foreach (var onDone in waiting)
                {
                    onDone(data);
                }
            }
        }

        private class Handle<T> : IDownloadableAsset<T>
        {
            private readonly IDownloadableAssetConversion<T> _conversion;

            public Handle(IDownloadableAssetConversion<T> conversion)
            {
                _conversion = conversion;
            }

            public T Asset { get; set; }

            public bool Unloaded { get; private set; }

            public void Unload()
            {
                if (Unloaded)
                {
                    return;
                }

                Unloaded = true;
                if (Asset != null)
                {
                    _conversion.Unload(Asset);
                }
            }
        }
    }
}
