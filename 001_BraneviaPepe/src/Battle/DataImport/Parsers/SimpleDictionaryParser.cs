/*
 * Base for parsers that map fixed strings to values of T. Each instance builds its lookup table
 * once, on the first Parse call, and reuses it after that.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
    public abstract class SimpleDictionaryParser<T>
    {
        private Dictionary<string, T> _parseDictionary;

        public T Parse(string content)
        {
            if(_parseDictionary == null)
            {
                _parseDictionary = CreateParseDictionary();
            }
            T retVal;
            if(_parseDictionary.TryGetValue(content, out retVal))
            {
                return retVal;
            }
            else
            {
                // Text the table lacks under the subclass's comparer ends here, and the message
                // names T and the rejected text.
                string msg = string.Format("Invalid content string for type '{0}': '{1}'", typeof(T).Name, content);
                throw new ArgumentException(msg);
            }
        }

        protected abstract Dictionary<string, T> CreateParseDictionary();
    }
}
