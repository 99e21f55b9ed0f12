using System.Diagnostics;
using System.Reflection;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    /// <summary>
    /// Decorates log texts: a colour tag, and the method that logs ("[Class.Method()] text").
    /// </summary>
    public static class DebugLogHelper
    {
        public static string FormatWithColor(this string text, Color color)
        {
            return "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + text + "</color>";
        }

        /// <summary>
        /// Puts the calling method in front of the text; skipFrames more frames are stepped over
        /// (for helpers that log on behalf of their caller).
        /// </summary>
        public static string FormatWithMethodCalls(this string text, Color? color = null, int skipFrames = 0)
        {
            StackFrame frame = new StackFrame(1 + skipFrames, false);
            MethodBase method = frame.GetMethod();
            string formatted = method != null && method.DeclaringType != null
                ? "[" + method.DeclaringType.Name + "." + method.Name + "()] " + text
                : text;
            return color.HasValue ? FormatWithColor(formatted, color.Value) : formatted;
        }
    }
}
