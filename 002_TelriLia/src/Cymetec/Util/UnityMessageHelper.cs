using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Cymetec.Util
{
    /**
     * Provides some utility methods for parsing messages
     * sent from the native side of Cymetec Platform Ads code.
     * It sends messages in this format: key1&:&value1&,&key2&:&value2 ...
     * We need to parse the message into a map to more easily
     * extract the necessary values.
     **/
    public class UnityMessageHelper
    {
        public static Dictionary<string, string> MessageStringToDictionary(string msg)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // "&,&" and "&:&" contain no regex metacharacters, so they split literally. For
            // example, "a&:&1&,&b&:&2" gives {a:1, b:2}. A null msg makes Regex.Split throw.
            var messageNameValuePairs = Regex.Split(msg, "&,&");

            foreach (var nameValuePair in messageNameValuePairs)
            {
                var parts = Regex.Split(nameValuePair, "&:&");
                var name = parts[0];

                // Pairs with an empty name or no "&:&" are skipped. A repeated name keeps its last
                // value.
                if (!string.IsNullOrEmpty(name) && parts.Length > 1)
                {
                    // Only the text up to a second "&:&" is kept.
                    var value = parts[1];
                    dictionary[name] = value;
                }
            }

            return dictionary;
        }

        public static string GetValueFromDictionaryOrDefault(Dictionary<string, string> dictionary, string key)
        {
            // A missing key yields "" rather than throwing.
            return (dictionary.ContainsKey(key)) ? dictionary[key] : string.Empty;
        }
    }
}
