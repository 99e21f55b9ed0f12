/*
 * A Unity asset, created from the Assets menu, that holds test setup data: two team formations as
 * lists of flags and a list of characters, each with level, quality, evolution and skill ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport
{
    [CreateAssetMenu()]
    public class NewPrankTempTestScriptableObject : ScriptableObject
    {
        [Serializable]
        public class SkillInfo
        {
            public string SkillId;
        }

        [Serializable]
        public class TempCharacterAndSkillList
        {
            /// <summary>
            /// Keeps values saved under the old name CharacterId when older assets are loaded.
            /// </summary>
            [FormerlySerializedAs("CharacterId")]
            public string CharacterName;

            public int Level;
            public int Quality;
            public int Evolution;
            public List<SkillInfo> SkillList;
        }

        public List<bool> Team1Formation;
        public List<bool> Team2Formation;
        public List<TempCharacterAndSkillList> AvailableCharacters;
    }
}
