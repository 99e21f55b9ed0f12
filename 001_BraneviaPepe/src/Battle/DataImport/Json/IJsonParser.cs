/*
 * Deserializes a JSON string into an instance of the requested type T.
 */
namespace Branevia.Pepe.Battle.DataImport.Json
{
    public interface IJsonParser
    {
        T FromJson<T>(string json);
    }
}
