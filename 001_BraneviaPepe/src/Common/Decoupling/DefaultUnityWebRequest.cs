/*
 * Wraps UnityWebRequest GET requests behind IUnityWebRequest. A parameterless instance acts as a
 * factory whose Get returns a new wrapper holding the request. On that wrapper, Send starts the
 * request, isDone and isError are polled, downloadHandler gives the bytes and Dispose frees the
 * request.
 */
using UnityEngine.Networking;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultUnityWebRequest : IUnityWebRequest
    {
        private UnityWebRequest _unityWebRequest;

        public DefaultUnityWebRequest()
        {
        }

        public DefaultUnityWebRequest(string url)
        {
            _unityWebRequest = UnityWebRequest.Get(url);
        }

        public bool isDone => _unityWebRequest.isDone;
        /// <summary>
        /// Reports network errors and HTTP error statuses, such as not found or server error.
        /// </summary>
        public bool isError => _unityWebRequest.isNetworkError || _unityWebRequest.isHttpError;
        /// <summary>
        /// Creates a new wrapper around the request's handler on each access.
        /// </summary>
        public IDownloadHandler downloadHandler => new DefaultDownloadHandler(_unityWebRequest.downloadHandler);

        public IUnityWebRequest Get(string url)
        {
            return new DefaultUnityWebRequest(url);
        }

        public void Send()
        {
            _unityWebRequest.SendWebRequest();
        }

        public void Dispose()
        {
            _unityWebRequest.Dispose();
        }
    }
}
