/*
 * Sends a prepared request as an HTTP POST with a Thrift body through HttpWebRequest and reports
 * completion as a Unity component. Prepare must come before Execute, which starts an asynchronous
 * chain. The request stream callback writes the body and starts the response, and the response
 * callback reads it into memory and marks the shared RequestState done. Those callbacks run on
 * worker threads, so Update polls the state each frame and, once it is done, calls the listeners
 * on the main thread.
 */
using System;
using System.IO;
using System.Net;
using Pepe.Client.Services.Common.Executor;
using Pepe.Client.Services.Common.Model;
using UnityEngine;
using JetBrains.Annotations;

namespace Branevia.Pepe.Core.PepePlatform.Executor
{
    public class HttpWebClientExecutor : MonoBehaviour, IRequestExecutor
    {
        /// <summary>
        /// Per-request state shared by Execute, the two async callbacks and the polling methods;
        /// IsDone is the flag the main thread waits for.
        /// </summary>
        public class RequestState
        {
            public HttpWebRequest      Request;              
            public HttpWebResponse     Response;             

            public byte[] ResponseData;
            public WebException LastException;
            public bool IsError;
            public bool IsDone;

            public RequestState() 
            {
                //State
                IsDone = false;
                IsError = false;

                //Initial fields
                Request = null;
                Response = null;
                ResponseData = null;
            }
        }

        private Request _request;
        private RequestState _requestState;

        public string ServerTime { get; private set; }

        private event Action<Request, IRequestExecutor> OnConnectionDone;
        
        public void AddExecutorDoneListener(Action<Request, IRequestExecutor> request)
        {
            if (OnConnectionDone == null) OnConnectionDone = request;
            else OnConnectionDone += request;
        }

        public void Prepare(Request request)
        {
            _request = request;
        }

        /// <summary>
        /// Prepare must be called first, since _request is read here and again in the request
        /// stream callback.
        /// </summary>
        public void Execute()
        {
            // This setting is process-wide; with it off, the client sends the body at once instead
            // of first waiting for a 100 Continue reply.
            ServicePointManager.Expect100Continue = false;

            var httpWebRequest = (HttpWebRequest)WebRequest.Create(_request.GetPath());
            httpWebRequest.Method = "POST";
            httpWebRequest.Accept = "application/x-thrift";
            httpWebRequest.ContentType = "application/x-thrift";
            // A null proxy makes the request connect directly, skipping any configured proxy.
            httpWebRequest.Proxy = null;
            foreach (var pair in _request.Headers)
            {
                // Restricted headers such as Content-Type or Accept cannot be added through
                // Headers and would throw. They are set only through the properties above, so the
                // request's own values for them are dropped.
                if (WebHeaderCollection.IsRestricted(pair.Key))
                {
                    continue;
                }
                
                httpWebRequest.Headers.Add(pair.Key, pair.Value);
            }

            _requestState = new RequestState();
            _requestState.Request = httpWebRequest;
            
            httpWebRequest.BeginGetRequestStream(GetRequestStreamCallback, _requestState);
        }

        public bool IsDone()
        {
            return _requestState != null && _requestState.IsDone;
        }

        public bool IsError()
        {
            return _requestState != null && _requestState.IsDone && _requestState.IsError;
        }

        /// <summary>
        /// 306 is returned as a placeholder code while no request has finished; a request that
        /// ended with no response, as after a failed connection, gives 0.
        /// </summary>
        public int GetResponseCode()
        {
            return _requestState == null || !_requestState.IsDone ? 306 : _requestState.Response == null ? 0 : (int)_requestState.Response.StatusCode;
        }

        /// <summary>
        /// Null until a response body has been fully read; the catch blocks below never set it.
        /// </summary>
        public byte[] GetData()
        {
            return _requestState.ResponseData;
        }

        /// <summary>
        /// Runs on a worker thread once the request stream is ready. It writes the whole body from
        /// _request and chains the response call. On a web or I/O failure it marks the state done
        /// with an error and no response, so GetResponseCode gives 0.
        /// </summary>
        private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            RequestState requestState = null;
            try
            {
                requestState = (RequestState) asynchronousResult.AsyncState;

                var httpWebRequest = requestState.Request;
                var postStream = httpWebRequest.EndGetRequestStream(asynchronousResult);

                var buffer = _request.GetRequestBuffer();
                postStream.Write(buffer, 0, buffer.Length);
                postStream.Close();
                
                httpWebRequest.BeginGetResponse(GetResponseCallback, requestState);
            }
            catch (WebException e)
            {
                if (requestState != null)
                {
                    requestState.LastException = e;
                    requestState.IsDone = true;
                    requestState.IsError = true;
                }
            }
            catch (IOException)
            {
                if (requestState != null)
                {
                    requestState.IsError = true;
                    requestState.IsDone = true;
                }
            }
        }

        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            RequestState requestState = null;
            try
            {
                requestState = (RequestState) asynchronousResult.AsyncState;

                var httpWebRequest = requestState.Request;

                requestState.Response = (HttpWebResponse) httpWebRequest.EndGetResponse(asynchronousResult);
                var response = requestState.Response;

                // Read the response into a Stream object.
                var responseStream = response.GetResponseStream();
              
                if (responseStream == null)
                {
                    return;
                }                

                // Copy the content into memory.
                var reader = new MemoryStream();
                // The body is copied in chunks of up to 1024 bytes until Read returns 0, so a
                // 3000-byte body needs at least three reads before the final empty one.
                var bytes = new byte[1024];
                int size;
                while ((size = responseStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    reader.Write(bytes, 0, size);
                }

                requestState.ResponseData = reader.ToArray();

                reader.Close();
                responseStream.Close();

                requestState.IsDone = true;
                // Only status 200 counts as success, so another 2xx status such as 204 is still an
                // error.
                requestState.IsError = (int)requestState.Response.StatusCode != 200;
            }
            catch (WebException e)
            {
                // HttpWebRequest raises this for error statuses such as 404. Keeping e.Response
                // lets GetResponseCode return 404 instead of 0, and the error stream is closed
                // without reading its body.
                if (requestState != null)
                {
                    if (requestState.Response == null)
                    {
                        requestState.Response = e.Response as HttpWebResponse;
                    }
                    if (e.Response != null)
                    {
                        var errorStream = e.Response.GetResponseStream();
                        if (errorStream != null)
                        {
                            errorStream.Close();
                        }
                    }
                    requestState.LastException = e;
                    requestState.IsDone = true;
                    requestState.IsError = true;
                }
            }
            catch (IOException)
            {
                if (requestState != null)
                {
                    requestState.IsError = true;
                    requestState.IsDone = true;
                }
            }
        }

        /// <summary>
        /// Unity calls this every frame. Polling makes listeners run on the main thread rather than
        /// on the callback threads, and disabling the component stops further polling so they fire
        /// once per completion.
        /// </summary>
        [UsedImplicitly]
        private void Update()
        {
            if (!IsDone())
            {
                return;
            }
            
            enabled = false;
            ConnectionDone();
        }

        private void ConnectionDone()
        {
            if (OnConnectionDone != null)
            {
                OnConnectionDone(_request, this);
            }
        }

        /// <summary>
        /// Destroys the whole GameObject this component sits on, not only the component.
        /// </summary>
        public void Dispose()
        {
            Destroy(gameObject);
        }
    }
}
