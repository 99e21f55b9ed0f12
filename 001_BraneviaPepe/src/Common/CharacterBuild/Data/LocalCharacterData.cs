/*
 * Serializable entries of name, hash and database name, collected in a list on a ScriptableObject
 * so they can be stored as an asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    [Serializable]
    public class LocalCharacterData
    {
        public string Name;
        public string Hash;
        public string DatabaseName;
    }
    
    public class LocalCharacterDataHolder : ScriptableObject
    {
        public List<LocalCharacterData> LocalCharacterList;
    }
}
