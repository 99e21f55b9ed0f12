/*
 * Provides global variable values keyed by EGlobalPrankVariable. The values either come from a
 * JSON file read and parsed at construction, or are copied from a dictionary passed in. Both maps
 * use the shared enum comparer. A lookup of a missing variable writes a message to standard error
 * and returns zero instead of throwing. The public indexer returns CustomFloat, while the explicit
 * interface indexer returns the same value converted to float.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Battle.DataImport.Json.Global
{
    public class JsonGlobalPrankDataProvider : IGlobalPrankDataProvider
    {
        //--------------------------------------------------------------------------------------------------------------
        // Members:
        //--------------------------------------------------------------------------------------------------------------
        private readonly Dictionary<EGlobalPrankVariable, CustomFloat> _globalVariableMap;

        //--------------------------------------------------------------------------------------------------------------
        // Constructor:
        //--------------------------------------------------------------------------------------------------------------
        public JsonGlobalPrankDataProvider(string globalDataFilePath, IJsonParser jsonParser)
        {
            _globalVariableMap = new Dictionary<EGlobalPrankVariable, CustomFloat>(GlobalPrankVariableEqualityComparer.Instance);
            // File.ReadAllText throws for a missing or unreadable file, and parse errors also
            // propagate, so a failure here aborts construction.
            var json = File.ReadAllText(globalDataFilePath);
            JsonGlobalPrankDataFileParser.ParseFile(json, jsonParser, _globalVariableMap);
        }

        /// <summary>
        /// Over values already read, e.g. from the global variables sheet of a stats file.
        /// </summary>
        public JsonGlobalPrankDataProvider(Dictionary<EGlobalPrankVariable, CustomFloat> globalVariableMap)
        {
            // Copies the given map, so later changes to the caller's dictionary do not reach this
            // provider.
            _globalVariableMap = new Dictionary<EGlobalPrankVariable, CustomFloat>(globalVariableMap, GlobalPrankVariableEqualityComparer.Instance);
        }

        //--------------------------------------------------------------------------------------------------------------
        // Utility Functions:
        //--------------------------------------------------------------------------------------------------------------
        public static string GetGlobalFileKey()
        {
            return "_global_data";
        }

        // Implementation of IGlobalPrankDataProvider
        public CustomFloat GetGlobalVariableValue(EGlobalPrankVariable variable)
        {
            if (_globalVariableMap.TryGetValue(variable, out var value))
            {
                return value;
            }

            // The format argument inserts the enum member's name into the message.
            Console.Error.WriteLine("Could not find a value for variable '{0}', returning 0f.", variable);
            return (CustomFloat) 0;
        }

        public CustomFloat this[EGlobalPrankVariable variable] => GetGlobalVariableValue(variable);

        /// <summary>
        /// Callers going through IGlobalPrankDataProvider receive a float produced by ToFloat.
        /// </summary>
        float IGlobalPrankDataProvider.this[EGlobalPrankVariable variable] => (float) GetGlobalVariableValue(variable);
    }
}
