/*
 * Lists the node kind tags, numbered from 1, for a binary form of JSON data.
 */
namespace Branevia.Pepe.Battle.DataImport.Json.Cymetec.Parser
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class,
        Value,
        IntValue,
        DoubleValue,
        BoolValue,
        FloatValue
    }
}
