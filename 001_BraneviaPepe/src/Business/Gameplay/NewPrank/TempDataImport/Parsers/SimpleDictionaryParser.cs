/*
 * Base for text-to-value parsers. Subclasses supply a table that is built on the first Parse and
 * reused; any text not in it throws ArgumentException naming the type.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers
{
    public abstract class SimpleDictionaryParser<T>
    {
        private Dictionary<string, T> _parseDictionary;

        protected abstract Dictionary<string, T> CreateParseDictionary();

        public T Parse(string content)
        {
            // Built lazily, so it runs after subclass constructors have set their fields.
            _parseDictionary = _parseDictionary ?? CreateParseDictionary();

            T result;

            // A null content throws ArgumentNullException from the dictionary, not the message
            // below.
            if (_parseDictionary.TryGetValue(content, out result))
            {
                return result;
            }

            string errorString = string.Format("Invalid content string for type '{0}': '{1}'", typeof(T), content);
            throw new ArgumentException(errorString);
        }
    }
}
