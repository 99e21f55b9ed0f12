/*
 * String helpers for a comparison-aware Contains, shortened k/M number labels, comma grouping and
 * byte-size labels. The formatters share one static StringBuilder, so each call empties it first.
 */
using System;
using System.Text;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public static class StringUtils
    {
        private static StringBuilder _stringBuilder = new StringBuilder();

        public static bool Contains(this string text, string value, StringComparison stringComparison)
        {
            return text.IndexOf(value, stringComparison) >= 0;
        }

        public static string ToUnitPresentation(int value, int minLength, int maxNumberBeforeRound)
        {
            // Above maxNumberBeforeRound, minSeparator 2 drops the decimal. Example: 1500 with a
            // limit of 1000 and minLength 4 gives "1k" instead of "1.5k".
            int minSeparator = maxNumberBeforeRound > 0 && value > maxNumberBeforeRound ? 2 : 0;

            return ToUnitPresentation(value.ToString(), minLength, minSeparator);
        }

        public static string ToUnitPresentation(this string value, int minLength = 4, int minSeparator = 0)
        {
            // Values shorter than minLength only get a thousands comma; with minLength 5, "1234"
            // becomes "1,234".
            if (value.Length < minLength)
            {
                return value.Length > 3 ? value.Insert(value.Length - 3, ",") : value;
            }

            // The number of three-digit groups stripped: 1 gives "k", 2 gives "M".
            int groups = Mathf.FloorToInt(value.Length / 3.5f);
            int leadingDigits = value.Length - groups * 3;

            if (groups == 0)
                return value;

            _stringBuilder.Length = 0;

            _stringBuilder.Append(value.Substring(0, leadingDigits));

            // The decimal is the next digit, cut off rather than rounded, and it is left out when
            // zero: "1299" gives "1.2k", "1000" gives "1k", and "1234567" gives "1.2M".
            if (groups > minSeparator && value[leadingDigits] != '0')
            {
                _stringBuilder.Append(".");
                _stringBuilder.Append(value[leadingDigits]);
            }

            _stringBuilder.Append(groups == 1 ? "k" : "M");

            return _stringBuilder.ToString();
        }

        public static string ToUnitPresentationCommaOnly(this int value)
        {
            return ToUnitPresentationCommaOnly(value.ToString());
        }

        public static string ToUnitPresentationCommaOnly(string value)
        {
            _stringBuilder.Length = 0;

            _stringBuilder.Append(value);

            // i counts characters from the end and steps by 4 to pass each group plus the comma
            // just added. Example: "1234567" gets commas at index 4, then index 1, giving
            // "1,234,567".
            for (var i = 3; i < _stringBuilder.Length; i += 4)
            {
                _stringBuilder = _stringBuilder.Insert(_stringBuilder.Length - i, ",");
            }

            return _stringBuilder.ToString();
        }

        public static string GetParsedSize(int bytes)
        {
            // Limits are strict: 1024 gives "1024bytes", 1700 gives "2KB" after rounding, and
            // 2097152 gives "2.0MB".
            if (bytes > 1048576)
            {
                return string.Format("{0:0.0}{1}", bytes / 1048576f, "MB");
            }
            if (bytes > 1024)
            {
                return string.Format("{0:0}{1}", bytes / 1024f, "KB");
            }
            return string.Format("{0:0}{1}", bytes, "bytes");
        }
    }
}
