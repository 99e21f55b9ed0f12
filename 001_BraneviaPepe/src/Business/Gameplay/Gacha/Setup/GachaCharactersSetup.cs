/*
 * Asset that lists the regional gacha characters plus the character id used as the default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Gacha.Setup
{
    public class GachaCharactersSetup : ScriptableObject
    {
        public string DefaultCharacterId;
        public List<GachaCharacter> GachaRegionCharacters = new List<GachaCharacter>();
    }
}
