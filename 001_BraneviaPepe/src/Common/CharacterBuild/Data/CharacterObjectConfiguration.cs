/*
 * Holds, as a ScriptableObject asset, the selection camera settings and a list of per-character
 * data entries. Lookups match the name first and then the item id.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    public class CharacterObjectConfiguration : ScriptableObject
    {
        [Header("Character Selected Config")]
        [SerializeField]
        private Vector2 _camOffset = new Vector2(4f, -4f);
        [SerializeField]
        [Range(0.0f, 0.5f)]
        private float _camZoom = 0f;

        [Header("Characters Config")][Space(10)] [SerializeField]
        private List<CharacterObjectData> _characters;

        /// <summary>
        /// Gives an empty list before Unity deserializes the asset, which then replaces it with the
        /// saved data.
        /// </summary>
        public CharacterObjectConfiguration()
        {
            _characters = new List<CharacterObjectData>();
        }

        /// <summary>
        /// Case-insensitive ordinal match against InternalName. The first match in list order wins.
        /// A null or empty name returns null.
        /// </summary>
        private CharacterObjectData GetConfigForCharacterByName(string characterName)
        {
            if (string.IsNullOrEmpty(characterName))
            {
                return null;
            }

            foreach (CharacterObjectData characterConfig in _characters)
            {
                if (string.Equals(characterConfig.InternalName, characterName,
                    StringComparison.OrdinalIgnoreCase))
                {
                    return characterConfig;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Exact, case-sensitive ordinal match against ItemId. A null or empty id returns null.
        /// </summary>
        private CharacterObjectData GetConfigForCharacterById(string characterId)
        {
            if (string.IsNullOrEmpty(characterId))
            {
                return null;
            }

            foreach (CharacterObjectData characterConfig in _characters)
            {
                if (string.Equals(characterConfig.ItemId, characterId,
                    StringComparison.Ordinal))
                {
                    return characterConfig;
                }
            }

            return null;
        }

        /// <summary>
        /// For example, ("Bob", "42") returns the entry whose InternalName is "bob" in any casing.
        /// Only when no name matches does it return the entry with ItemId "42", or null.
        /// </summary>
        public CharacterObjectData GetConfigForCharacter(string characterName, string characterId)
        {
            return GetConfigForCharacterByName(characterName) ?? GetConfigForCharacterById(characterId);
        }

        /// <summary>
        /// Returns the live list, so changes made by callers affect this asset.
        /// </summary>
        public List<CharacterObjectData> GetAllCharacters()
        {
            return _characters;
        }

        /// <summary>
        /// Replaces the list with a copy sorted by the reference name, using the default string
        /// comparer. OrderBy is stable, so entries with equal names keep their relative order.
        /// </summary>
        public void OrderCharactersList()
        {
            _characters = _characters.OrderBy(character => character.ReferenceNameOnlyToMakeThisListMoreAccessible)
                .ToList();
        }

        public Vector2 CamOffset()
        {
            return _camOffset;
        }
        
        public float CamZoom()
        {
            return _camZoom;
        }
    }

    [Serializable]
    public class CharacterObjectData
    {
        [FormerlySerializedAs("Name")]
        public string ReferenceNameOnlyToMakeThisListMoreAccessible;

        public string ItemId => _itemId;
        public string InternalName => _internalName;
        public CharacterBehaviorData CharacterBehavior => _characterBehavior;

        [SerializeField] private string _itemId;
        [SerializeField, CharacterInternalName] private string _internalName;

        [SerializeField] private CharacterBehaviorData _characterBehavior;
    }
}
