using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cymetec
{
    /// <summary>
    /// Wrapper to use Leanplum variables in Unity.
    /// </summary>
    [Serializable]
    public class ExperimentVariable
    {
        public string varName;
        public string varValue;
        private Dictionary<string, object> dictVal = new Dictionary<string, object>();
        private List<object> listVal = new List<object>();
        public VariableType type;

        public enum VariableType
        {
            String,
            Bool,
            Int,
            Float,
            Dictionary,
            List
        };

        /// <summary>
        /// Initialize the Lean Plum Var with saved values
        /// </summary>
        public void Initialize<T>()
        {
            // Dispatches on the requested type; only string, bool, int, float, List<object> and
            // Dictionary<string, object> are defined, any other T is logged and nothing is
            // registered.
            Type myType = typeof(T);

            if (myType == typeof(string))
            {
                LeanplumSDK.Var<string> stringVar = LeanplumSDK.Var.Define(varName, varValue);
                // The handler copies each server update back into varValue, so the serialized
                // string follows the remote value after definition.
                stringVar.ValueChanged += () =>
                {
                    varValue = stringVar.Value.ToString();
                };
            }
            else if (myType == typeof(bool))
            {
                // A stored "1" is rewritten to "true" because Boolean.Parse accepts only "true" or
                // "false" (any case); "0" or any other text still throws here.
                if ("1".Equals(varValue))
                {
                    varValue = "true";
                }
                LeanplumSDK.Var<bool> boolVar = LeanplumSDK.Var.Define(varName, Boolean.Parse(varValue));
                boolVar.ValueChanged += () =>
                {
                    varValue = boolVar.Value.ToString();
                };
            }
            else if (myType == typeof(int))
            {
                // Int32.Parse and float.Parse throw on a null or non-numeric varValue; nothing in
                // this method catches that, so a bad saved value stops initialization.
                LeanplumSDK.Var<int> intVar = LeanplumSDK.Var.Define(varName, Int32.Parse(varValue));
                intVar.ValueChanged += () =>
                {
                    varValue = intVar.Value.ToString();
                };
            }
            else if (myType == typeof(float))
            {
                // float.Parse and ToString use the invariant culture, so "1.5" reads the same
                // under every device culture.
                LeanplumSDK.Var<float> floatVar = LeanplumSDK.Var.Define(varName, float.Parse(varValue, CultureInfo.InvariantCulture));
                floatVar.ValueChanged += () =>
                {
                    varValue = floatVar.Value.ToString(CultureInfo.InvariantCulture);
                };
            }
            else if (myType == typeof(List<object>))
            {
                // The list is registered as the default; on change the field is replaced with the
                // remote list rather than filled in place.
                LeanplumSDK.Var<List<System.Object>> listVar = LeanplumSDK.Var.Define(varName, listVal);
                listVar.ValueChanged += () =>
                {
                    listVal = listVar.Value;
                };
            }
            else if (myType == typeof(Dictionary<string, object>))
            {
                // Dictionaries are not defined directly, because nested dictionaries have to be
                // split into separate dotted variables first.
                TrackInnerDictionaryValues(dictVal, varName);
            }
            else
            {
                SPLogger.LogError("Unsupported Leanplum ExperimentVariable Type");
            }
        }

        /*
         * Track every inner Dictionary. If there are any primitives next to the type Dictionary in the same parent dictionary then Leanplum
         * will throw an exception 
         */
        private void TrackInnerDictionaryValues(Dictionary<string, object> dictionary, string variableName)
        {
            // A dictionary holding no nested dictionary becomes one variable; a null value here
            // throws on GetType.
            if (dictionary.All(kvp => kvp.Value.GetType() != typeof(Dictionary<string, object>)))
            {
                LeanplumSDK.Var<Dictionary<string, System.Object>> dictVar = LeanplumSDK.Var.Define(variableName, dictionary);
                dictVar.ValueChanged += () =>
                {
                    // The tracked dictionary is refilled in place, so the caller's dictionary
                    // and dictVal see the new value.
                    var newValue = new Dictionary<string, object>(dictVar.Value);
                    dictionary.Clear();
                    foreach (KeyValuePair<string, object> entry in newValue)
                    {
                        dictionary[entry.Key] = entry.Value;
                    }
                };
            }
            else
            {
                // Iterates a copy because entries of the original are replaced inside the loop,
                // which would otherwise invalidate the enumerator.
                var keysCopy = new Dictionary<string, object>(dictionary);
                foreach (KeyValuePair<string, object> kvp in keysCopy)
                {
                    // Children are named with dots, e.g. "shop" with key "prices" becomes
                    // "shop.prices".
                    string innerVariableName = variableName + "." + kvp.Key;
                    string originalKey = kvp.Key;
                    if (kvp.Value is Dictionary<string, object>)
                    {
                        // Each nested dictionary is copied before recursion, so changes made
                        // during recursion do not reach the source object.
                        Dictionary<string, object> innerDictionary = new Dictionary<string, object>((Dictionary<string, object>)kvp.Value);
                        TrackInnerDictionaryValues(innerDictionary, innerVariableName);
                        dictionary[originalKey] = innerDictionary;
                    }
                    else
                    {
                        // Mixed levels define only their dictionary children; the primitive
                        // siblings get no variable and are just logged.
                        SPLogger.LogError("Leanplum doesn't support a nested dictionary next to a primitive in the same parent dictionary.");
                    }
                }
            }
        }

        /// <summary>
        /// Wrap the EdPlum Value into this ExperimentVariable, so that you can
        /// create and use a LeanPlum Var even outside initializing this object.
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <param name="stringValue">String value.</param>
        public void SetValue(string variableName, string stringValue)
        {
            varName = variableName;
            varValue = stringValue;
            type = VariableType.String;
        }

        /// <summary>
        /// Wrap the EdPlum Value into this ExperimentVariable, so that you can
        /// create and use a LeanPlum Var even outside initializing this object.
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <param name="boolValue">Bool value.</param>
        public void SetValue(string variableName, bool boolValue)
        {
            varName = variableName;
            varValue = boolValue.ToString();
            type = VariableType.Bool;
        }

        /// <summary>
        /// Wrap the EdPlum Value into this ExperimentVariable, so that you can
        /// create and use a LeanPlum Var even outside initializing this object.
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <param name="intValue">Int value.</param>
        public void SetValue(string variableName, int intValue)
        {
            varName = variableName;
            varValue = intValue.ToString();
            type = VariableType.Int;
        }

        /// <summary>
        /// Wrap the EdPlum Value into this ExperimentVariable, so that you can
        /// create and use a LeanPlum Var even outside initializing this object.
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <param name="floatValue">Float value.</param>
        public void SetValue(string variableName, float floatValue)
        {
            varName = variableName;
            varValue = floatValue.ToString(CultureInfo.InvariantCulture);
            type = VariableType.Float;
        }

        /// <summary>
        /// Wrap the EdPlum Value into this ExperimentVariable, so that you can
        /// create and use a LeanPlum Var even outside initializing this object.
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <param name="dictionaryValue">Dictionary value.</param>
        public void SetValue(string variableName, Dictionary<string, object> dictionaryValue)
        {
            varName = variableName;
            dictVal = dictionaryValue;
            type = VariableType.Dictionary;
        }

        /// <summary>
        /// Wrap the EdPlum Value into this ExperimentVariable, so that you can
        /// create and use a LeanPlum Var even outside initializing this object.
        /// </summary>
        /// <param name="variableName">Variable name.</param>
        /// <param name="listValue">List value.</param>
        public void SetValue(string variableName, List<object> listValue)
        {
            varName = variableName;
            listVal = listValue;
            type = VariableType.List;
        }

        /// <summary>
        /// Gets Var's value.
        /// </summary>
        /// <returns>The value.</returns>
        public T GetValue<T>()
        {
            // Lists and dictionaries skip the converter; every other type is parsed from varValue,
            // and any failure is logged and returns default(T).
            var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            if (conv != null)
            {
                try
                {
                    Type myType = typeof(T);
                    if (myType == typeof(List<object>))
                    {
                        return (T)Convert.ChangeType(listVal, typeof(T));
                    }
                    if (myType == typeof(Dictionary<string, object>))
                    {
                        return (T)Convert.ChangeType(dictVal, typeof(T));
                    }
                    return (T)conv.ConvertFromInvariantString(varValue);
                }
                catch
                {
                    SPLogger.LogError("ExperimentVariable value conversion failed");
                }
            }
            return default(T);
        }
    }
}
