using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Pepe.Client.Services.Common.Executor
{
    /// <summary>
    /// Sends one request as a binary Thrift POST through UnityWebRequest, in a coroutine, and
    /// tells its listeners on the main thread once the answer is in.
    /// </summary>
    public class UnityRequestExecutor : MonoBehaviour, IRequestExecutor
    {
        public const string ThriftMediaType = "application/x-thrift";

        private Request _request;
        private UnityWebRequest _webRequest;

        private event Action<Request, IRequestExecutor> OnConnectionDone;

        public string ServerTime { get; private set; }

        public void Prepare(Request request)
        {
            _request = request;
        }

        public void Execute()
        {
            StartCoroutine(RequestCoroutine());
        }

        public bool IsDone()
        {
            return _webRequest != null && _webRequest.isDone;
        }

        /// <summary>Anything but a 200 answer is an error, a 299 custom error included.</summary>
        public bool IsError()
        {
            return IsDone() && (_webRequest.isNetworkError || _webRequest.isHttpError || _webRequest.responseCode != 200);
        }

        /// <summary>306 while no answer is in, as the other executors do; 0 when none could come.</summary>
        public int GetResponseCode()
        {
            return IsDone() ? (int)_webRequest.responseCode : 306;
        }

        public byte[] GetData()
        {
            return _webRequest.downloadHandler.data;
        }

        public void AddExecutorDoneListener(Action<Request, IRequestExecutor> request)
        {
            OnConnectionDone += request;
        }

        public void Dispose()
        {
            if (_webRequest != null)
            {
                _webRequest.Dispose();
            }

            Destroy(gameObject);
        }

        private IEnumerator RequestCoroutine()
        {
            _webRequest = UnityWebRequest.Post(_request.GetPath(), new WWWForm());
            _webRequest.uploadHandler = new UploadHandlerRaw(_request.GetRequestBuffer()) { contentType = ThriftMediaType };
            _webRequest.SetRequestHeader("Accept", ThriftMediaType);
            foreach (var pair in _request.Headers)
            {
                _webRequest.SetRequestHeader(pair.Key, pair.Value);
            }

            yield return _webRequest.SendWebRequest();

            ServerTime = _webRequest.GetResponseHeader("X-Server-Time");
            if (OnConnectionDone != null)
            {
                OnConnectionDone(_request, this);
            }
        }
    }
}
