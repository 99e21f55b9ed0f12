/*
 * Builds a type's name as written in code, recursing through the generic arguments so that nested
 * generics are spelled out too.
 */
using System;
using System.Linq;

namespace Branevia.Pepe.Common.Util
{
    public static class TypeFormat
    {
        /// <summary>
        /// The type's name as written in code: "Dictionary<String, List<Int32>>".
        /// </summary>
        public static string GetBeautifiedTypeName(Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }

            // A generic type's Name ends in a backtick and its argument count, as in
            // "Dictionary`2", so cutting at the backtick leaves "Dictionary".
            string name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetBeautifiedTypeName)) + ">";
        }
    }
}
