/*
 * Serializes an object to JSON and deserializes JSON into a type T.
 */
namespace Branevia.Pepe.Common.Decoupling
{
    public interface IJsonManager
    {
        string ToJson(object content);
        T FromJson<T>(string json);
    }
}
