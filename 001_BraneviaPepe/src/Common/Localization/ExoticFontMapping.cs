using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// For a language whose script the default fonts lack: the font that replaces each default
    /// font, by the default font's name.
    /// </summary>
    public class ExoticFontMapping : ScriptableObject
    {
        [Serializable]
        public class FontReplacement
        {
            public string FontName;
            public Font Replacement;
        }

        public List<FontReplacement> Replacements = new List<FontReplacement>();

        /// <summary>
        /// The replacement of the named font, or null when it keeps its font.
        /// </summary>
        public Font GetReplacement(string fontName)
        {
            for (int i = 0; i < Replacements.Count; i++)
            {
                if (Replacements[i].FontName == fontName)
                {
                    return Replacements[i].Replacement;
                }
            }

            return null;
        }
    }
}
