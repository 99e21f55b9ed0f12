using System.Collections;
using System.Collections.Generic;
using Branevia.Util;
using UnityEngine.Networking;

namespace Branevia.Pepe.Common.DownloadableAsset
{
    /// <summary>
    /// Downloads assets by URL (icons and banners of the live content) and hands them over
    /// converted: the handle comes back at once, and the callback gets it once the download ends,
    /// with a null Asset when it failed. An unloaded handle gets no callback.
    /// </summary>
    public class DownloadableAssetSystem
    {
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
                if (!Unloaded)
                {
                    Unloaded = true;
                    _conversion.Unload(Asset);
                    Asset = default(T);
                }
            }
        }

        private static DownloadableAssetSystem _instance;

        private readonly List<IDownloadableAsset> _pending = new List<IDownloadableAsset>();

        public static DownloadableAssetSystem Instance
        {
            get { return _instance ?? (_instance = new DownloadableAssetSystem()); }
        }

        public IDownloadableAsset<T> LoadAsset<T>(string url, IDownloadableAssetConversion<T> conversion, DownloadableAssetCallback<T> callback)
        {
            Handle<T> handle = new Handle<T>(conversion);
            _pending.Add(handle);
            EventProxy.StartCoroutine(Download(url, conversion, callback, handle));
            return handle;
        }

        /// <summary>
        /// Drops the downloads under way: their handles are unloaded and get no callback.
        /// </summary>
        public void Reset()
        {
            foreach (IDownloadableAsset handle in _pending.ToArray())
            {
                handle.Unload();
            }

            _pending.Clear();
        }

        private IEnumerator Download<T>(string url, IDownloadableAssetConversion<T> conversion, DownloadableAssetCallback<T> callback, Handle<T> handle)
        {
            byte[] data = null;
            if (!string.IsNullOrEmpty(url))
            {
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    yield return request.SendWebRequest();
                    if (!request.isNetworkError && !request.isHttpError)
                    {
                        data = request.downloadHandler.data;
                    }
                }
            }

            _pending.Remove(handle);
            if (handle.Unloaded)
            {
                yield break;
            }

            if (data != null && data.Length > 0)
            {
                handle.Asset = conversion.Convert(data);
            }

            if (callback != null)
            {
                callback(handle);
            }
        }
    }
}
