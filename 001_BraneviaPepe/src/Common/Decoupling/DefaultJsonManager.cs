/*
 * Serializes and parses JSON with Unity's JsonUtility, so Unity's serialization rules decide which
 * fields are included.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultJsonManager : IJsonManager
    {
        public string ToJson(object content)
        {
            return JsonUtility.ToJson(content);
        }

        public T FromJson<T>(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }
    }
}
