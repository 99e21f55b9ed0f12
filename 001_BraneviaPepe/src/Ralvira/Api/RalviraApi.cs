using System;
using System.Collections;
using System.Net;
using System.Text;
using Cymetec.Ralvira;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Ralvira.Api
{
    /// <summary>
    /// Calls the Ralvira service, whose root comes from the Ralvira settings asset, with JSON
    /// bodies; the callback gets the answer read into T with its HTTP status and error.
    /// </summary>
    public class RalviraApi : MonoBehaviour
    {
        public string ApiRootUrl
        {
            get { return RalviraSettings.Instance.StarbaseUrl; }
        }

        public void Get<T>(string path, Action<T> callback) where T : RalviraResponse, new()
        {
            StartCoroutine(Send(UnityWebRequest.Get(ApiRootUrl + path), callback));
        }

        public void Post<T>(string path, object body, Action<T> callback) where T : RalviraResponse, new()
        {
            var request = new UnityWebRequest(ApiRootUrl + path, "POST");
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            StartCoroutine(Send(request, callback));
        }

        private IEnumerator Send<T>(UnityWebRequest request, Action<T> callback) where T : RalviraResponse, new()
        {
            using (request)
            {
                yield return request.SendWebRequest();

                T response = null;
                string responseText = request.downloadHandler != null ? request.downloadHandler.text : null;
                try
                {
                    response = string.IsNullOrEmpty(responseText) ? null : JsonConvert.DeserializeObject<T>(responseText);
                }
                catch (JsonException)
                {
                }
                response = response ?? new T();
                response.httpStatusCode = (HttpStatusCode)request.responseCode;
                response.error = request.error ?? response.error;
                callback(response);
            }
        }
    }
}
