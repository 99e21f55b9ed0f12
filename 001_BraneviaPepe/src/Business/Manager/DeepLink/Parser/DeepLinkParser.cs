/*
 * Splits a deep-link string into host, path segments, query pairs and fragment, filling one
 * DeepLinkUrl that the parser reuses for every call. ParseUri resets that object and calls
 * ProcessUri, which cuts off the fragment after the first '#', then the query after the first '?',
 * and splits the rest on '/'. The query text goes to ProcessQueries, a character scanner that uses
 * AddExtendedStringValue to copy quoted runs whole. The same instance is returned each time, so a
 * result's contents change on the next ParseUri call.
 */
using System.Text;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.Manager.DeepLink.Parser;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Parser
{
    public class DeepLinkParser : IDeepLinkParser
    {
        private static readonly char[] _pathSplitChars = {'/'};
        private static readonly List<char> _paramsDelimiters = new List<char>(new []{'&', ';'});
        
        private DeepLinkUrl _parsedUrl;

        public DeepLinkParser()
        {
            _parsedUrl = new DeepLinkUrl() { 
                RawLink = string.Empty, 
                Host = string.Empty, 
                Path = new List<string>(), 
                Query = new Dictionary<string, string>()
            };
        }

        /// <summary>
        /// Example: the scheme prefix followed by "store/gems?tab=1#top" gives Host "store", Path
        /// ["gems"], Query {tab: "1"} and Fragment "top".
        /// </summary>
        public DeepLinkUrl ParseUri(string uri)
        {
            _parsedUrl.RawLink = uri;
            _parsedUrl.Host = string.Empty;
            _parsedUrl.Fragment = string.Empty;
            _parsedUrl.Path.Clear();
            _parsedUrl.Query.Clear();

            ProcessUri(uri);

            return _parsedUrl;
        }

        private void ProcessUri(string uri)
        {
            // A string without the scheme prefix leaves every field empty except RawLink.
            if (!uri.Contains("looneytunes://")) {
                Debug.LogError("Deep-Link failed to parse: " + uri);
                return;
            }

            //Check if URL has fragments
            if (uri.Contains("#")) {
                int fragmentStart = uri.IndexOf("#", System.StringComparison.Ordinal);

                if (fragmentStart + 1 < uri.Length) {
                    _parsedUrl.Fragment = uri.Substring(fragmentStart + 1);
                }
                                
                uri = uri.Remove(fragmentStart);
            }

            //Check if URL has params/queries
            if (uri.Contains("?")) {
                int queryStart = uri.IndexOf("?", System.StringComparison.Ordinal);

                if (queryStart + 1 < uri.Length) {
                    ProcessQueries(uri.Substring(queryStart + 1));
                }
                
                uri = uri.Remove(queryStart);
            }

            //Split Host and Path
            int startIndex = uri.IndexOf("looneytunes://", System.StringComparison.OrdinalIgnoreCase);
            string hostAndPath = uri.Substring(startIndex + "looneytunes://".Length);

            // RemoveEmptyEntries drops empty pieces, so "a//b/" gives Host "a" and Path ["b"].
            string[] hostAndPathSplit = hostAndPath.Split(_pathSplitChars, System.StringSplitOptions.RemoveEmptyEntries);
            int pathArgsCount = hostAndPathSplit.Length;

            // Nothing after the prefix: Host and Path stay empty.
            if (pathArgsCount == 0) {
                return;
            }
            
            //Set Host
            _parsedUrl.Host = hostAndPathSplit[0];

            //Fill Path
            for (int i = 1; i < pathArgsCount; i++) {
                _parsedUrl.Path.Add(hostAndPathSplit[i]);
            }
        }

        private void UpdateString(StringBuilder currentKeyBuilder, StringBuilder currentValueBuilder, bool readingKey, char currentChar)
        {
            if (readingKey)
            {
                currentKeyBuilder.Append(currentChar);
            }
            else
            {
                currentValueBuilder.Append(currentChar);
            }
        }
        
        /// <summary>
        /// Copies a quoted run, quotes included, from currentPos through the next matching quote
        /// into the key or the value, and returns the closing quote's index so the caller's loop
        /// resumes after it. Returns -1 when no key has been read yet, when a value has already
        /// started, or when the quote is never closed.
        /// </summary>
        private int AddExtendedStringValue(string parametersToParse, StringBuilder currentKeyBuilder, StringBuilder currentValueBuilder, char lastChar, int currentPos, bool readingKey)
        {

            if (currentKeyBuilder.Length == 0 || currentValueBuilder.Length > 0)
            {
                return -1;
            }
            else
            {
                int closingStrPos = parametersToParse.IndexOf(lastChar, currentPos + 1);
                if (closingStrPos < 0)
                {
                    return -1;
                }

                if (readingKey)
                {
                    currentKeyBuilder.Append(parametersToParse.Substring(currentPos, closingStrPos - currentPos + 1));
                    return closingStrPos;
                }
                else
                {
                    currentValueBuilder.Append(parametersToParse.Substring(currentPos, closingStrPos - currentPos + 1));
                    return closingStrPos;
                }
            }
        }
        
        /// <summary>
        /// Reads the query one character at a time: '&amp;' or ';' ends a pair, '=' switches from
        /// key to value, and a quote copies a run whole. Example: "a=1&amp;b='x&amp;y'" gives {a:
        /// "1", b: "'x&amp;y'"}, because the '&amp;' inside quotes is not a delimiter.
        /// </summary>
        private void ProcessQueries(string parametersToParse)
        {
            if(string.IsNullOrEmpty(parametersToParse))
            {
                return;
            }
            
            var currentKeyBuilder = new StringBuilder();
            var currentValueBuilder = new StringBuilder(); 
            
            bool readingKey = true;
            bool hasError = false;

            for(int i=0; i < parametersToParse.Length; ++i)
            {
                var currentChar = parametersToParse[i];

                if (_paramsDelimiters.Contains(currentChar))
                {
                    if (currentKeyBuilder.Length == 0)
                    {
                        //No key detected but previously there was a delimiter which means that the query string is malformed
                        hasError = true;
                        break;
                    }
                    // A repeated key overwrites the earlier value; a key with no '=' is stored
                    // with an empty value.
                    _parsedUrl.Query[currentKeyBuilder.ToString()] = currentValueBuilder.ToString();
                    
                    currentKeyBuilder.Length = 0;
                    currentValueBuilder.Length = 0;
                    readingKey = true;
                    continue;
                }

                switch (currentChar)
                {
                    case '=':
                        if (currentKeyBuilder.Length == 0)
                        {
                            hasError = true;
                        }
                        else
                        {
                            readingKey = false;
                        }
                        break;
                    case '\'':
                        int pos = AddExtendedStringValue(parametersToParse, currentKeyBuilder, currentValueBuilder, '\'', i, readingKey);
                        if (pos == -1)
                        {
                            hasError = true;
                        }
                        // On -1 the loop breaks below before i is used.
                        i = pos;
                        break;
                    case '\"':
                        pos = AddExtendedStringValue(parametersToParse, currentKeyBuilder, currentValueBuilder, '\"', i, readingKey);
                        if (pos == -1)
                        {
                            hasError = true;
                        }
                        i = pos;
                        break;
                    default:
                        UpdateString(currentKeyBuilder, currentValueBuilder, readingKey, currentChar);
                        break;
                }
                
                if(hasError)
                {
                    break;
                }
 
            }

            // Any error, or an empty key at the end such as after a trailing '&', discards every
            // pair read so far, not just the bad one.
            if (hasError || currentKeyBuilder.Length == 0)
            {
                _parsedUrl.Query.Clear();
                Debug.LogWarning("Could not parse deep link parameters");
                return;
            }

            // The last pair has no delimiter after it, so it is stored here.
            _parsedUrl.Query[currentKeyBuilder.ToString()] = currentValueBuilder.ToString();
        }
    }
}
