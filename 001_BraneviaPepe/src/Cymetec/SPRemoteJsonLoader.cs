using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Cymetec
{
    /// <summary>
    /// Downloads one JSON document and hands it to the callback with whether the request worked.
    /// </summary>
    public class SPRemoteJsonLoader : MonoBehaviour
    {
        public void LoadRemoteJson(string url, Action<bool, string> callback)
        {
            StartCoroutine(Load(url, callback));
        }

        private IEnumerator Load(string url, Action<bool, string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                bool isValid = !(request.isNetworkError || request.isHttpError);
                callback(isValid, isValid ? request.downloadHandler.text : null);
            }
        }
    }
}
