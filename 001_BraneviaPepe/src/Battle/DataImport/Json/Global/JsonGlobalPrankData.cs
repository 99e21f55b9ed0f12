/*
 * Serializable shapes for the global variables JSON, an array of Variable/Value string pairs, plus
 * a parser that fills a caller-supplied dictionary. Each Variable is parsed case-insensitively as
 * an EGlobalPrankVariable name, and each Value goes through CustomFloat.Parse. A repeated variable
 * overwrites the earlier value after a warning on standard error. An unknown name or an unparsable
 * value throws, leaving the entries already added in the map.
 */
using System;
using Branevia.Pepe.Battle.Common;
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.DataImport.Json.Global
{
    [Serializable]
    public class JsonGlobalPrankDataFile
    {
        public JsonGlobalPrankData[] GlobalData;
    }

    [Serializable]
    public class JsonGlobalPrankData
    {
        public string Variable;
        public string Value;
    }

    public static class JsonGlobalPrankDataFileParser
    {
        public static void ParseFile(string json, IJsonParser jsonParser, Dictionary<EGlobalPrankVariable, CustomFloat> map)
        {
            var jsonGlobalData = jsonParser.FromJson<JsonGlobalPrankDataFile>(json);
            ParseFile(jsonGlobalData, map);
        }

        private static void ParseFile(JsonGlobalPrankDataFile jsonGlobalData, Dictionary<EGlobalPrankVariable, CustomFloat> map)
        {
            for (var i = 0; i < jsonGlobalData.GlobalData.Length; i++)
            {
                var globalDataVariable = jsonGlobalData.GlobalData[i].Variable;
                // Enum.Parse throws ArgumentException for a name that matches no enum member.
                var variableId = (EGlobalPrankVariable) Enum.Parse(typeof(EGlobalPrankVariable), globalDataVariable, true);

                var value = CustomFloat.Parse(jsonGlobalData.GlobalData[i].Value);

                if (map.ContainsKey(variableId))
                {
                    Console.Error.WriteLine($"[JsonGlobalPrankDataFileParser::ParseFile] Overwriting global variable {globalDataVariable}");
                }

                map[variableId] = value;
            }
        }
    }
}
