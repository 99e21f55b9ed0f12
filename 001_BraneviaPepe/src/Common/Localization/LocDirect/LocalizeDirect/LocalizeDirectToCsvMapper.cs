/*
 * Holds one language's name and its key-to-text pairs as plain data, with no behaviour of its own.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Common.Localization.LocDirect.LocalizeDirect
{
    public class LocalizeDirectToCsvMapper
    {
        public string Language { get; set; }
        public Dictionary<string, string> LocalizationKeyValue { get; set; }
    }
}
