using System;
using System.Collections;
using Pepe.Client.Services.Common.Executor;
using Pepe.Client.Services.Common.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Executor {
	public class WWWRequestExecutor : MonoBehaviour, IRequestExecutor {
		/// <summary>
		/// Measured in 100-nanosecond file-time ticks, so 300,000,000 ticks is 30 seconds.
		/// </summary>
		private const long TimeOut = 300000000L;

		private Request _request;
		protected WWW _unityWebRequest;


		public string ServerTime { get; private set; }

		public void Prepare(Request request) {
			_request = request;
		}

		public virtual void Execute() {
			StartCoroutine(RequestCoroutine());
		}

		public bool IsDone() {
			return _unityWebRequest != null && _unityWebRequest.isDone;
		}

		public bool IsError() {
			return _unityWebRequest != null && !string.IsNullOrEmpty(GetWebRequest().error);
		}

		public int GetResponseCode() {
			// Stays the result while the request is unfinished or its headers lack a STATUS entry.
			int responseCode = 306; // Unused
			if (_unityWebRequest == null || !_unityWebRequest.isDone) {
				return responseCode;
			}

			if (_unityWebRequest.responseHeaders == null) {
				Debug.LogError("WWWRequestExecutor::GetResponseCode(" + _request.GetPath() + ") >>> No response headers found.");
			} else if (!_unityWebRequest.responseHeaders.ContainsKey("STATUS")) {
				Debug.LogError("WWWRequestExecutor::GetResponseCode(" + _request.GetPath() + ") >>> Response headers has no STATUS.");
			}
			else {
				responseCode = ParseResponseCode(_unityWebRequest.responseHeaders["STATUS"]);
			}

			return responseCode;
		}

		public byte[] GetData() {
			return GetWebRequest().bytes;
		}

		public void AddExecutorDoneListener(Action<Request, IRequestExecutor> request) {
			if (OnConnectionDone == null) {
				OnConnectionDone = request;
			} else {
				OnConnectionDone += request;
			}
		}

		public virtual void Dispose() {
			_unityWebRequest.Dispose();
			Destroy (gameObject);
		}

	#region Private

		event Action<Request, IRequestExecutor> OnConnectionDone;

		IEnumerator RequestCoroutine() {
			yield return new WaitForEndOfFrame();

			var initialTime = DateTime.UtcNow.ToFileTimeUtc();
			var webRequest = GetWebRequest();

			while (!webRequest.isDone) {
				// Temp fix for WWW error. See http://forum.unity3d.com/threads/redundant-www-dispose-can-hang-the-game.251124/#post-2411144
				if (initialTime + TimeOut < DateTime.UtcNow.ToFileTimeUtc()) {
					// On timeout, listeners are told while IsDone is still false, so ServerTime is
					// left unset.
					ConnectionDone();
					yield break;
				}
				yield return null;
			}
			ConnectionDone ();
		}

		private static int ParseResponseCode(string statusLine) {
			var code = 0;

            // "HTTP/1.1 200 OK" splits into three parts and yields 200. Fewer than three parts, or
            // a non-numeric second part, logs an error and returns 0.
            var components = statusLine.Split(new char[] { ' ' });
            if (components.Length < 3) {
				Debug.LogError("WWWRequestExecutor::ParseResponseCode() >>> Invalid response status: " + statusLine);
            } else if (!int.TryParse(components[1], out code)) {
				Debug.LogError("WWWRequestExecutor::ParseResponseCode() >>> Invalid response code: " + components[1]);
            }

            return code;
        }

		protected WWW GetWebRequest() {
			if (_unityWebRequest != null) {
				return _unityWebRequest;
			}

			var formData = _request.GetRequestBuffer();
			// An empty or missing body is replaced by one byte, so WWW always gets post data.
			if (formData == null || formData.Length <= 0){
				formData = new byte[1];
			}

			_unityWebRequest = new WWW (_request.GetPath (), formData, _request.Headers);
            return _unityWebRequest;
        }
			

		protected void ConnectionDone() {
			if (OnConnectionDone != null) {
				// Listeners run before ServerTime is updated, so inside a callback they still see
				// its earlier value.
				OnConnectionDone(_request, this);
			}
			if (IsDone () && !IsError ()) {
				ServerTime = _unityWebRequest.responseHeaders ["X-Server-Time"];
			}
		}

	#endregion
	}
}
