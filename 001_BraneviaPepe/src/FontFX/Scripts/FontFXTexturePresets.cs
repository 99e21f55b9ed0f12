/*
 * Editor-created asset of named texture settings matching FontFX's texture fields, loaded from
 * Resources into a static instance on first use and searched by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Branevia.Pepe.FontFX.Scripts
{
    [CreateAssetMenu]
    public class FontFXTexturePresets : ScriptableObject
    {
        [Serializable]
        public class TextureDataEntry
        {
            public string Name;
            public Texture TextureToUse;
            public FontFX.CharacterMode TextureMode;
            public bool ScrollTexture;
            public Vector2 ScrollSpeed = new Vector2();
        }

        public List<TextureDataEntry> Presets;

        public static FontFXTexturePresets _instance;

        public static FontFXTexturePresets Instance { get {
                if (_instance == null)
                    _instance = Resources.Load("FontFX Texture Presets") as FontFXTexturePresets;

                return _instance;
            }
        }

        public static string[] GetPresetOptions()
        {
            if (Instance == null)
                return new[] {"None"};

            // Returns the names in list order; "None" is returned only when the asset cannot be
            // loaded.
            return Instance.Presets.Select((x) => x.Name).ToArray();
        }

        public static TextureDataEntry GetPreset(string name)
        {
            // Returns the first preset whose name matches exactly, or null when none does.
            return Instance.Presets
                .Where((x) => x.Name == name)
                .FirstOrDefault();
        }
    }
}
